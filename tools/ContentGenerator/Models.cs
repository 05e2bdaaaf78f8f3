using System;
using System.Collections.Generic;
using System.IO;

namespace ContentGenerator
{
    /// <summary>
    /// Placeholder models: one mesh of boxes (or a sphere for the ball) with position, normal and
    /// texture coordinates, drawn with a BasicEffect. Sizes are in the units each caller uses: the
    /// arena pieces, goal, bench and trophy are drawn unscaled (the arena at the origin, in field
    /// coordinates: sidelines x = +-310, baselines z = +-500, walls at x = +-550 and z = +-650), the
    /// ball is scaled by its radius and the player by about 9.2 (Player.BASELINE_PLAYER_SCALE).
    /// </summary>
    public static class Models
    {
        static readonly string[] Readers =
        {
            "Microsoft.Xna.Framework.Content.ModelReader, MonoGame.Framework",
            "Microsoft.Xna.Framework.Content.StringReader, MonoGame.Framework",
            "Microsoft.Xna.Framework.Content.VertexBufferReader, MonoGame.Framework",
            "Microsoft.Xna.Framework.Content.VertexDeclarationReader, MonoGame.Framework",
            "Microsoft.Xna.Framework.Content.IndexBufferReader, MonoGame.Framework",
            "Microsoft.Xna.Framework.Content.BasicEffectReader, MonoGame.Framework",
        };

        // The player model's tag also needs these two (the second is the KiloWatt stand-in's)
        static readonly string[] TagReaders =
        {
            "Microsoft.Xna.Framework.Content.DictionaryReader`2[[System.String, mscorlib],[System.Object, mscorlib]], MonoGame.Framework",
            "KiloWatt.Base.Animation.AnimationSetReader, Stubs",
        };
        const int ModelReaderIndex = 1, StringReaderIndex = 2, VertexBufferReaderIndex = 3, IndexBufferReaderIndex = 5,
            BasicEffectReaderIndex = 6, DictionaryReaderIndex = 7, AnimationSetReaderIndex = 8;

        // The crowd stands and the arena scoreboard get their textures set by the game (Crowd,
        // ArenaScoreboard), which needs TextureEnabled: BasicEffectReader turns it on when the
        // effect names a texture, so those models name the crowd tile beside them.
        const string CrowdTexture = "stadium_tile_1_s";

        /// <summary>
        /// The player's clips, named as in AnimationDictionary, in PlayerAnimation order and then
        /// run_shoot, with AnimationDictionary's frame counts.
        /// </summary>
        static readonly string[] AnimationNames =
        {
            "jog", "run", "idle", "cut_left", "cut_right", "pickup", "quick_throw", "shoot", "idle_catch",
            "run_catch_right", "run_catch_left", "hit_right", "hit_left", "stumble", "fall_back", "fall_forward",
            "standing_jump", "standing_jump_land", "shoot_final", "goalie_ready", "goalie_shuffle_left",
            "goalie_shuffle_right", "goalie_save_hl", "goalie_save_hr", "goalie_save_ll", "goalie_save_lr",
            "goalie_save_5h", "idle_handoff", "run_handoff", "run_shoot",
        };
        static readonly int[] AnimationFrames =
        {
            32, 16, 24, 16, 16, 16, 8, 9, 12, 16, 16, 12, 12, 16, 40, 40, 10, 8, 14, 24, 16, 16, 20, 20, 20, 20,
            20, 12, 16, 16,
        };
        const float FramesPerSecond = 30f;

        class Mesh
        {
            public List<float> Vertices = new List<float>();     // x y z, nx ny nz, u v
            public List<ushort> Indices = new List<ushort>();
            public float[] Min = { float.MaxValue, float.MaxValue, float.MaxValue };
            public float[] Max = { float.MinValue, float.MinValue, float.MinValue };
        }

        public static void Write(string contentDir)
        {
            Mesh ball = new Mesh();
            AddSphere(ball, 1f, 8, 12);                          // scaled by the ball's radius
            Save(contentDir, "meshes/ball/sphere", ball, "", null);

            // A player-sized box standing on y = 0, facing +z (Player turns the model by heading + 90
            // degrees). The model is in feet and the world in inches: Player scales it by 9.2 to 12
            // for heights of 66 to 80, which the rules use as his reach (catches, saves, jumps).
            Mesh player = Box(-0.9f, 0f, -0.5f, 0.9f, 6.5f, 0.5f);
            string[] boneNames = { "BallPoint", "ChestEmitter", "LeftFootEmitter", "RightFootEmitter" };
            float[][] bonePositions =
            {
                new[] { 0f, 2.6f, 1f },          // carried ball, in front at hand height
                new[] { 0f, 4.7f, 0.5f },        // chest front
                new[] { 0.4f, 0f, 0f },          // left foot (the model faces +z, so its left is +x)
                new[] { -0.4f, 0f, 0f },
            };
            Save(contentDir, "meshes/player/player4", player, "", WritePlayerTag, boneNames, bonePositions);

            // Goal.cs: posts at x = +-26, crossbar 46 high, net 24 deep behind the goal line (-z before
            // the south goal is turned round). Open toward the field.
            Mesh goal = new Mesh();
            AddBox(goal, -26f, 0f, -24f, 26f, 46f, 0f, true);
            Save(contentDir, "meshes/field/goal", goal, "", null);

            // Bench.cs: an 80-long seat 10 deep and about 11 high; the game turns it a quarter turn
            // so the length lies along z
            Save(contentDir, "meshes/field/bench", Box(-40f, 0f, -5f, 40f, 11f, 5f), "", null);
            Save(contentDir, "meshes/field/trophy", Box(-3f, 0f, -3f, 3f, 12f, 3f), "", null);

            // Arena pieces, all drawn at the origin in field coordinates. The wall follows ArenaWall's
            // physics boxes (its visible half above the ground).
            Mesh wall = new Mesh();
            AddBox(wall, -555f, 0f, -655f, 555f, 50f, -645f, false);
            AddBox(wall, -555f, 0f, 645f, 555f, 50f, 655f, false);
            AddBox(wall, 545f, 0f, -645f, 555f, 50f, 645f, false);
            AddBox(wall, -555f, 0f, -645f, -545f, 50f, 645f, false);
            Save(contentDir, "meshes/field/arena/wall", wall, "", null);
            Save(contentDir, "meshes/field/arena/door_frame", Box(-40f, 0f, -645f, 40f, 60f, -642f), "", null);
            Save(contentDir, "meshes/field/arena/door", Box(-30f, 0f, -642f, 30f, 50f, -641f), "", null);

            Mesh outerWall = new Mesh();
            AddBox(outerWall, -910f, 0f, -1010f, 910f, 300f, -1000f, false);
            AddBox(outerWall, -910f, 0f, 1000f, 910f, 300f, 1010f, false);
            AddBox(outerWall, 900f, 0f, -1000f, 910f, 300f, 1000f, false);
            AddBox(outerWall, -910f, 0f, -1000f, -900f, 300f, 1000f, false);
            Save(contentDir, "meshes/field/arena/outer_wall", outerWall, "", null);

            // Lower stands behind the wall, with a taller back row at each end: 1-5 on the north half,
            // 6-10 (hidden by the game while the camera is low) on the south half, nearest the camera
            float[][] lowerDecks =
            {
                new[] { -700f, -800f, 0f, -660f, 100f },
                new[] { 0f, -800f, 700f, -660f, 100f },
                new[] { -700f, -650f, -560f, 0f, 100f },
                new[] { 560f, -650f, 700f, 0f, 100f },
                new[] { -700f, -900f, 700f, -800f, 180f },
                new[] { -700f, 0f, -560f, 650f, 100f },
                new[] { 560f, 0f, 700f, 650f, 100f },
                new[] { -700f, 660f, 0f, 800f, 100f },
                new[] { 0f, 660f, 700f, 800f, 100f },
                new[] { -700f, 800f, 700f, 900f, 180f },
            };
            for (int i = 0; i < lowerDecks.Length; i++)
            {
                float[] d = lowerDecks[i];
                Save(contentDir, "meshes/field/arena/stands_lower_deck" + (i == 0 ? "" : (i + 1).ToString()),
                    Box(d[0], 0f, d[1], d[2], d[4], d[3]), CrowdTexture, null);
            }
            Save(contentDir, "meshes/field/arena/stands_upper_deck_west", Box(-850f, 100f, -650f, -710f, 250f, 650f), CrowdTexture, null);
            Save(contentDir, "meshes/field/arena/stands_upper_deck_east", Box(710f, 100f, -650f, 850f, 250f, 650f), CrowdTexture, null);
            Mesh frames = new Mesh();
            AddBox(frames, -860f, 250f, -660f, -700f, 260f, 660f, false);
            AddBox(frames, 700f, 250f, -660f, 860f, 260f, 660f, false);
            Save(contentDir, "meshes/field/arena/upper_deck_frames", frames, "", null);

            // The hanging scoreboard over centre field (shown only while the camera is high), the
            // game's 320x320 score texture on each face, and a cap above it
            Save(contentDir, "meshes/field/arena/scoreboard", Box(-50f, 330f, -50f, 50f, 410f, 50f), CrowdTexture, null);
            Save(contentDir, "meshes/field/arena/scoreboard_frame", Box(-55f, 410f, -55f, 55f, 420f, 55f), "", null);
        }

        static void WritePlayerTag(BinaryWriter w)
        {
            // Model.Tag: Dictionary<string, object> { "AnimationSet": AnimationSet }. Keys and values
            // of reference type are each preceded by their reader's 1-based index as a byte.
            w.Write7BitEncodedInt(DictionaryReaderIndex);
            w.Write(1);
            w.Write((byte)StringReaderIndex);
            w.Write("AnimationSet");
            w.Write((byte)AnimationSetReaderIndex);
            w.Write(AnimationNames.Length);
            for (int i = 0; i < AnimationNames.Length; i++)
            {
                w.Write(AnimationNames[i]);
                w.Write(AnimationFrames[i]);
                w.Write(AnimationFrames[i] / FramesPerSecond);
            }
        }

        static Mesh Box(float x0, float y0, float z0, float x1, float y1, float z1)
        {
            Mesh mesh = new Mesh();
            AddBox(mesh, x0, y0, z0, x1, y1, z1, false);
            return mesh;
        }

        /// <summary>
        /// Six faces with outward normals and the whole texture on each; openFront leaves out the +z face.
        /// </summary>
        static void AddBox(Mesh mesh, float x0, float y0, float z0, float x1, float y1, float z1, bool openFront)
        {
            float[] lo = { x0, y0, z0 };
            float[] hi = { x1, y1, z1 };
            for (int axis = 0; axis < 3; axis++)
            {
                for (int side = 0; side < 2; side++)
                {
                    if (openFront && axis == 2 && side == 1)
                    {
                        continue;
                    }
                    float[] normal = new float[3];
                    normal[axis] = side == 0 ? -1f : 1f;
                    // u and v run along the other two axes
                    int u = (axis + 1) % 3, v = (axis + 2) % 3;
                    int first = mesh.Vertices.Count / 8;
                    for (int k = 0; k < 4; k++)
                    {
                        float[] p = new float[3];
                        p[axis] = side == 0 ? lo[axis] : hi[axis];
                        p[u] = (k == 2 || k == 3) ? hi[u] : lo[u];
                        p[v] = (k == 1 || k == 2) ? hi[v] : lo[v];
                        AddVertex(mesh, p, normal, FaceTexCoord(p, lo, hi, axis, side));
                    }
                    AddTriangle(mesh, first, first + 1, first + 2, normal);
                    AddTriangle(mesh, first, first + 2, first + 3, normal);
                }
            }
        }

        /// <summary>
        /// The texture upright and unmirrored as seen from outside on the four sides, and laid along
        /// x and z on the top and bottom.
        /// </summary>
        static float[] FaceTexCoord(float[] p, float[] lo, float[] hi, int axis, int side)
        {
            float tx = (p[0] - lo[0]) / (hi[0] - lo[0]);
            float ty = (hi[1] - p[1]) / (hi[1] - lo[1]);
            float tz = (p[2] - lo[2]) / (hi[2] - lo[2]);
            if (axis == 0)
            {
                return new[] { side == 0 ? tz : 1f - tz, ty };
            }
            if (axis == 2)
            {
                return new[] { side == 0 ? 1f - tx : tx, ty };
            }
            return new[] { tx, tz };
        }

        static void AddSphere(Mesh mesh, float radius, int rings, int segments)
        {
            int first = mesh.Vertices.Count / 8;
            for (int ring = 0; ring <= rings; ring++)
            {
                double theta = Math.PI * ring / rings;
                for (int segment = 0; segment <= segments; segment++)
                {
                    double phi = 2 * Math.PI * segment / segments;
                    float[] n = { (float)(Math.Sin(theta) * Math.Cos(phi)), (float)Math.Cos(theta), (float)(Math.Sin(theta) * Math.Sin(phi)) };
                    AddVertex(mesh, new[] { n[0] * radius, n[1] * radius, n[2] * radius }, n,
                        new[] { (float)segment / segments, (float)ring / rings });
                }
            }
            for (int ring = 0; ring < rings; ring++)
            {
                for (int segment = 0; segment < segments; segment++)
                {
                    int a = first + ring * (segments + 1) + segment;
                    int b = a + segments + 1;
                    float[] outward = VertexNormal(mesh, a, b, a + 1, b + 1);
                    AddTriangle(mesh, a, b, a + 1, outward);
                    AddTriangle(mesh, a + 1, b, b + 1, outward);
                }
            }
        }

        static int AddVertex(Mesh mesh, float[] position, float[] normal, float[] uv)
        {
            mesh.Vertices.AddRange(position);
            mesh.Vertices.AddRange(normal);
            mesh.Vertices.AddRange(uv);
            for (int i = 0; i < 3; i++)
            {
                mesh.Min[i] = Math.Min(mesh.Min[i], position[i]);
                mesh.Max[i] = Math.Max(mesh.Max[i], position[i]);
            }
            return mesh.Vertices.Count / 8 - 1;
        }

        static float[] VertexNormal(Mesh mesh, params int[] vertices)
        {
            float[] sum = new float[3];
            foreach (int vertex in vertices)
            {
                for (int i = 0; i < 3; i++)
                {
                    sum[i] += mesh.Vertices[vertex * 8 + 3 + i];
                }
            }
            return sum;
        }

        /// <summary>
        /// Adds the triangle wound clockwise as seen from the side 'outward' points to: the front
        /// face under XNA's default CullCounterClockwise. Degenerate triangles (the sphere's poles)
        /// are left out.
        /// </summary>
        static void AddTriangle(Mesh mesh, int a, int b, int c, float[] outward)
        {
            float[] pa = Position(mesh, a), pb = Position(mesh, b), pc = Position(mesh, c);
            float[] e1 = { pb[0] - pa[0], pb[1] - pa[1], pb[2] - pa[2] };
            float[] e2 = { pc[0] - pa[0], pc[1] - pa[1], pc[2] - pa[2] };
            float[] cross = { e1[1] * e2[2] - e1[2] * e2[1], e1[2] * e2[0] - e1[0] * e2[2], e1[0] * e2[1] - e1[1] * e2[0] };
            float facing = cross[0] * outward[0] + cross[1] * outward[1] + cross[2] * outward[2];
            if (Math.Abs(facing) < 1e-9f)
            {
                return;
            }
            mesh.Indices.Add((ushort)a);
            mesh.Indices.Add((ushort)(facing < 0 ? b : c));
            mesh.Indices.Add((ushort)(facing < 0 ? c : b));
        }

        static float[] Position(Mesh mesh, int vertex)
        {
            return new[] { mesh.Vertices[vertex * 8], mesh.Vertices[vertex * 8 + 1], mesh.Vertices[vertex * 8 + 2] };
        }

        /// <summary>
        /// Writes the model as ModelReader reads it: bones (a root, plus the given children at the
        /// given positions), one mesh with one part on the root, the tag, then the shared vertex
        /// buffer, index buffer and BasicEffect.
        /// </summary>
        static void Save(string contentDir, string assetName, Mesh mesh, string texture, Action<BinaryWriter> writeTag,
            string[] childBones = null, float[][] childPositions = null)
        {
            childBones = childBones ?? new string[0];
            int boneCount = 1 + childBones.Length;
            int vertexCount = mesh.Vertices.Count / 8;

            string[] readers = Readers;
            if (writeTag != null)
            {
                readers = new string[Readers.Length + TagReaders.Length];
                Readers.CopyTo(readers, 0);
                TagReaders.CopyTo(readers, Readers.Length);
            }

            Xnb.Save(contentDir, assetName, readers, 3, w =>
            {
                w.Write7BitEncodedInt(ModelReaderIndex);
                w.Write((uint)boneCount);
                WriteName(w, "Root");
                WriteMatrix(w, 0f, 0f, 0f);
                for (int i = 0; i < childBones.Length; i++)
                {
                    WriteName(w, childBones[i]);
                    WriteMatrix(w, childPositions[i][0], childPositions[i][1], childPositions[i][2]);
                }
                // Hierarchy: bone references are 1-based bytes, 0 for none
                w.Write((byte)0);
                w.Write((uint)childBones.Length);
                for (int i = 0; i < childBones.Length; i++)
                {
                    w.Write((byte)(i + 2));
                }
                for (int i = 0; i < childBones.Length; i++)
                {
                    w.Write((byte)1);
                    w.Write(0u);
                }

                w.Write(1);                                  // mesh count
                WriteName(w, Path.GetFileName(assetName));
                w.Write((byte)1);                            // parent bone: root
                float radius = 0f;
                float[] center = new float[3];
                for (int i = 0; i < 3; i++)
                {
                    center[i] = (mesh.Min[i] + mesh.Max[i]) / 2f;
                    radius += (mesh.Max[i] - center[i]) * (mesh.Max[i] - center[i]);
                }
                w.Write(center[0]);
                w.Write(center[1]);
                w.Write(center[2]);
                w.Write((float)Math.Sqrt(radius));
                w.Write7BitEncodedInt(0);                    // mesh tag
                w.Write(1);                                  // part count
                w.Write(0);                                  // vertex offset
                w.Write(vertexCount);
                w.Write(0);                                  // start index
                w.Write(mesh.Indices.Count / 3);             // primitive count
                w.Write7BitEncodedInt(0);                    // part tag
                w.Write7BitEncodedInt(1);                    // shared resources 1..3
                w.Write7BitEncodedInt(2);
                w.Write7BitEncodedInt(3);
                w.Write((byte)1);                            // root bone
                if (writeTag == null)
                {
                    w.Write7BitEncodedInt(0);
                }
                else
                {
                    writeTag(w);
                }

                // Vertex buffer: declaration position (Vector3), normal (Vector3), texture coordinate (Vector2)
                w.Write7BitEncodedInt(VertexBufferReaderIndex);
                w.Write(32);
                w.Write(3);
                WriteElement(w, 0, 2, 0);
                WriteElement(w, 12, 2, 3);
                WriteElement(w, 24, 1, 2);
                w.Write((uint)vertexCount);
                foreach (float f in mesh.Vertices)
                {
                    w.Write(f);
                }

                w.Write7BitEncodedInt(IndexBufferReaderIndex);
                w.Write(true);                               // 16-bit indices
                w.Write(mesh.Indices.Count * 2);
                foreach (ushort index in mesh.Indices)
                {
                    w.Write(index);
                }

                w.Write7BitEncodedInt(BasicEffectReaderIndex);
                w.Write(texture);                            // external texture reference, "" for none
                WriteVector(w, 1f, 1f, 1f);                  // diffuse
                WriteVector(w, 0f, 0f, 0f);                  // emissive
                WriteVector(w, 0f, 0f, 0f);                  // specular
                w.Write(16f);                                // specular power
                w.Write(1f);                                 // alpha
                w.Write(false);                              // vertex colour
            });
        }

        static void WriteName(BinaryWriter w, string name)
        {
            w.Write7BitEncodedInt(StringReaderIndex);
            w.Write(name);
        }

        static void WriteMatrix(BinaryWriter w, float x, float y, float z)
        {
            float[] m = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, x, y, z, 1 };
            foreach (float f in m)
            {
                w.Write(f);
            }
        }

        static void WriteElement(BinaryWriter w, int offset, int format, int usage)
        {
            w.Write(offset);
            w.Write(format);                                 // VertexElementFormat: Vector2 = 1, Vector3 = 2
            w.Write(usage);                                  // VertexElementUsage: Position = 0, TextureCoordinate = 2, Normal = 3
            w.Write(0);                                      // usage index
        }

        static void WriteVector(BinaryWriter w, float x, float y, float z)
        {
            w.Write(x);
            w.Write(y);
            w.Write(z);
        }
    }
}
