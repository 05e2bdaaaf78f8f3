using System;
using System.Collections.Generic;
using System.IO;

namespace ContentGenerator
{
    /// <summary>
    /// Blank placeholder textures for every Texture2D the game loads: white, except gradient,
    /// slider_button, black_square and black_box (opaque black), clear_square (transparent) and the
    /// face-button icons (solid squares in the pad's colours, grey for their _grey forms). Sizes
    /// follow how the code lays each one out in its 1920x1080 coordinates; where only a destination
    /// rectangle is used the texture is small.
    /// </summary>
    public static class Textures
    {
        // The uniform generator copies a team's uniform texture pixel for pixel into a 512x512 one.
        const int UniformSize = 512;

        // The pad's face buttons in their colours: A green, B red, X blue, Y yellow.
        static readonly string[] FaceButtons = { "a", "b", "x", "y" };
        static readonly byte[][] FaceButtonColors = { new byte[] { 0, 170, 0 }, new byte[] { 210, 0, 0 }, new byte[] { 0, 90, 220 }, new byte[] { 240, 200, 0 } };
        static readonly byte[] Grey = { 128, 128, 128 };

        public static void Write(string contentDir, string dataDir)
        {
            // ScreenManager, BackgroundScreen, MessageDialog
            White(contentDir, "blank", 4, 4);
            White(contentDir, "background", 64, 36);
            Black(contentDir, "gradient", 64, 64);

            // PlatformUtil: slider, help arrows, button overlay (BUTTON_SIZE 52; ButtonOverlay
            // loads these as "Content/sprites/..." from the program folder: the same files), pop-ups
            White(contentDir, "sprites/slider_bar", 64, 16);
            Black(contentDir, "sprites/slider_button", 16, 16);
            White(contentDir, "sprites/arrow_left", 48, 48);
            White(contentDir, "sprites/arrow_right", 48, 48);
            White(contentDir, "sprites/button_start", 52, 52);
            White(contentDir, "sprites/button_back", 52, 52);
            for (int i = 0; i < FaceButtons.Length; i++)
            {
                Solid(contentDir, "sprites/button_" + FaceButtons[i], 52, 52, FaceButtonColors[i]);
                Solid(contentDir, "sprites/controller_buttons/button_" + FaceButtons[i], 48, 48, FaceButtonColors[i]);
                Solid(contentDir, "sprites/button_" + FaceButtons[i] + "_grey", 52, 52, Grey);
            }
            foreach (string corner in new[] { "upper_left", "upper_right", "lower_left", "lower_right" })
            {
                White(contentDir, "sprites/" + corner + "_corner_shader", 20, 20);
            }
            Black(contentDir, "sprites/black_box", 4, 4);

            // AppSprites
            White(contentDir, "sprites/square", 4, 4);
            Black(contentDir, "sprites/black_square", 4, 4);
            Clear(contentDir, "sprites/clear_square", 4, 4);
            foreach (string bar in new[] { "horiz", "vert", "ne", "se", "sw", "nw" })
            {
                White(contentDir, "sprites/bars/bar_" + bar, 16, 16);            // DialogBox.BAR_SIZE
            }
            foreach (string bar in new[] { "horiz", "vert", "ne", "se", "sw", "nw", "left_t", "right_t", "up_t", "down_t", "cross" })
            {
                White(contentDir, "sprites/bars/thinbar_" + bar, 8, 8);          // TableFrame.BAR_SIZE
            }
            White(contentDir, "sprites/bars/message_bar_left", 20, 64);
            White(contentDir, "sprites/bars/message_bar_right", 20, 64);
            White(contentDir, "sprites/bars/message_bar_center", 4, 64);
            White(contentDir, "sprites/bars/message_bar_thin_left", 20, 40);
            White(contentDir, "sprites/bars/message_bar_thin_right", 20, 40);
            White(contentDir, "sprites/bars/message_bar_thin_center", 4, 40);
            White(contentDir, "sprites/attribute_bar", 200, 16);
            foreach (string button in new[] { "button_back", "button_start", "bumper_right", "trigger_right" })
            {
                White(contentDir, "sprites/controller_buttons/" + button, 48, 48);
            }
            foreach (string arrow in new[] { "simple_arrow_up", "simple_arrow_right", "simple_arrow_down", "simple_arrow_left",
                "simple_arrow_up_left", "simple_arrow_up_right", "simple_arrow_down_left", "simple_arrow_down_right", "stick_left", "stick_right" })
            {
                White(contentDir, "sprites/directional_arrows/" + arrow, 48, 48);
            }

            // Menus: splash logo (centred), title and the menu background (whose width sets where
            // the sliding title starts), team grid labels and lock (132-pixel grid cells)
            White(contentDir, "sprites/menu/wraithlogo_720", 720, 360);
            White(contentDir, "sprites/menu/background_1c", 1920, 1080);
            White(contentDir, "sprites/menu/quickball_title", 600, 200);
            foreach (string label in new[] { "AQCE", "AQCW", "BQCE", "BQCW", "special" })
            {
                White(contentDir, "sprites/menu/division_label_" + label, 48, 132);
            }
            White(contentDir, "sprites/menu/team_locked", 128, 128);
            foreach (string color in new[] { "red", "blue", "yellow", "green" })
            {
                White(contentDir, "sprites/menu/controller_icon_" + color, 64, 64);
            }
            White(contentDir, "sprites/menu/ortho_controller_offense", 720, 420);
            White(contentDir, "sprites/menu/ortho_controller_defense", 720, 420);
            foreach (string arrow in new[] { "left", "right", "up", "down" })
            {
                White(contentDir, "sprites/menu/arrow_" + arrow, 48, 48);
            }
            foreach (string help in new[] { "display", "surge_1", "surge_2", "gameplay", "positions", "goal_1", "goal_2", "td_1", "td_2", "subs" })
            {
                White(contentDir, "sprites/menu/help/help_" + help, 64, 36);
            }

            // UniformGenerator's digit sheets: as wide as the last digit's right edge, two rows of the
            // glyph height (trim outline, then fill)
            NumberSheet(contentDir, "college", 82, 505);
            NumberSheet(contentDir, "planet_benson", 108, 819);
            NumberSheet(contentDir, "thwack", 104, 679);
            NumberSheet(contentDir, "olde_english", 76, 478);
            NumberSheet(contentDir, "zyphite", 96, 690);
            NumberSheet(contentDir, "nightmare", 92, 456);
            NumberSheet(contentDir, "roman_caps", 96, 633);
            NumberSheet(contentDir, "forgotten", 96, 576);

            // GameSprites: stamina and pass bars sit 2 pixels inside their 64x12 background
            White(contentDir, "sprites/stamina_bar", 60, 8);
            White(contentDir, "sprites/pass_power_bar", 60, 8);
            White(contentDir, "sprites/stamina_bkg", 64, 12);
            White(contentDir, "sprites/scoreboard", 112, 104);                   // the shot clock box
            White(contentDir, "sprites/scoreboard_front_frame", 64, 64);
            White(contentDir, "sprites/particle2", 16, 16);
            foreach (string arrow in new[] { "", "_down", "_left", "_right" })
            {
                White(contentDir, "sprites/single_arrow_marker" + arrow, 32, 32);
            }
            foreach (string marker in new[] { "marker_white", "circle_marker", "circle_marker_G", "circle_marker_SW",
                "circle_marker_C", "circle_marker_LW", "circle_marker_RW" })
            {
                White(contentDir, "meshes/markers/" + marker, 64, 64);
            }
            foreach (string field in new[] { "crease2", "grass_sm2", "line", "player_shadow", "ball_shadow", "bench_shadow" })
            {
                White(contentDir, "meshes/field/" + field, 64, 64);
            }
            foreach (string tile in new[] { "1", "1a", "2", "2a" })
            {
                White(contentDir, "meshes/field/arena/stadium_tile_" + tile + "_s", 64, 64);
            }
            White(contentDir, "meshes/field/banners/the_rev", 128, 64);
            White(contentDir, "meshes/field/banners/wraithlogo_128", 128, 128);
            White(contentDir, "meshes/field/banners/naql_logo_half", 128, 64);

            // Faces and skin overlays pasted onto the 512x512 uniform: each must fit from its
            // anchor point (UniformGenerator) to the texture's edge
            foreach (string face in new[] { "whiteskin_blond", "whiteskin_bald", "whiteskin_redhead", "whiteskin_brownhair",
                "blackskin_hair", "blackskin_bald", "brownskin" })
            {
                White(contentDir, "teams/ALL/" + face, 128, 128);
            }
            White(contentDir, "teams/ALL/arm_black", 128, 64);
            White(contentDir, "teams/ALL/arm_brown", 128, 64);
            White(contentDir, "teams/ALL/leg_black", 96, 96);
            White(contentDir, "teams/ALL/leg_brown", 96, 96);
            foreach (string hair in new[] { "dark", "blond", "red" })
            {
                White(contentDir, "teams/ALL/moustache_" + hair, 32, 16);
                White(contentDir, "teams/ALL/goatee_" + hair, 32, 16);
                White(contentDir, "teams/ALL/beard_" + hair, 64, 32);
            }

            // Per team (Team.cs): teams/ABB/ABB_logo, _captain, _home_/_away_whiteskin_darkhair, _goalie
            foreach (string abbreviation in ReadTeamAbbreviations(Path.Combine(dataDir, "team.txt")))
            {
                string path = "teams/" + abbreviation + "/" + abbreviation + "_";
                White(contentDir, path + "logo", 128, 128);
                White(contentDir, path + "captain", 160, 200);
                White(contentDir, path + "home_whiteskin_darkhair", UniformSize, UniformSize);
                White(contentDir, path + "away_whiteskin_darkhair", UniformSize, UniformSize);
                White(contentDir, path + "goalie", UniformSize, UniformSize);
            }
        }

        /// <summary>
        /// Column 11 of each line, read the way League.loadTeams reads it (quotes dropped, ';'-separated).
        /// </summary>
        static List<string> ReadTeamAbbreviations(string teamFile)
        {
            const int ColumnAbbreviation = 11;
            List<string> abbreviations = new List<string>();
            foreach (string line in File.ReadAllLines(teamFile))
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                abbreviations.Add(line.Replace("\"", String.Empty).Split(';')[ColumnAbbreviation]);
            }
            return abbreviations;
        }

        static void NumberSheet(string contentDir, string font, int glyphHeight, int lastEndPoint)
        {
            White(contentDir, "sprites/numbers/nf_" + font, lastEndPoint, 2 * glyphHeight);
        }

        static void White(string contentDir, string name, int width, int height)
        {
            Xnb.SaveTexture(contentDir, name, width, height, 255, 255, 255, 255);
        }

        static void Black(string contentDir, string name, int width, int height)
        {
            Xnb.SaveTexture(contentDir, name, width, height, 0, 0, 0, 255);
        }

        static void Solid(string contentDir, string name, int width, int height, byte[] rgb)
        {
            Xnb.SaveTexture(contentDir, name, width, height, rgb[0], rgb[1], rgb[2], 255);
        }

        static void Clear(string contentDir, string name, int width, int height)
        {
            Xnb.SaveTexture(contentDir, name, width, height, 0, 0, 0, 0);
        }
    }
}
