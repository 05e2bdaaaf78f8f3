/*
 * Tracks which field Player each of the four local controllers is steering, indexed by
 * PlayerIndex. When a controller whose option entry names a team has no player, checkLostUser
 * hands it the first AI player of that team and tells the game instance to refresh its AI players.
 * removeUser returns the controller's player to AI control and empties the slot.
 */
using System;
using PlatformUtil;
using Microsoft.Xna.Framework;
using Quickball.FieldObjects.PlayerObjects;
using Quickball.Menus;

namespace Quickball.GameObjects
{
   public class ControlManager
   {
      const int NUM_LOCAL_PLAYERS = 4;

      Player[] _sourceDict;
      GameOptions _gameOptions;

      public ControlManager(GameOptions gameOptions)
      {
         _sourceDict = new Player[NUM_LOCAL_PLAYERS];
         _gameOptions = gameOptions;
      }

      public void addUser(PlayerIndex index, Player initialPlayer)
      {
         _sourceDict[(int)index] = initialPlayer;
         initialPlayer.Index = index;
      }

      public void updateUser(PlayerIndex index, Player player)
      {
         _sourceDict[(int)index] = player;
         player.Index = index;
         checkLostUser();
      }

      public void checkLostUser()
      {
         for (int i = 0; i < NUM_LOCAL_PLAYERS; ++i)
         {
            if (_gameOptions.Controls[i] != ControlTeam.NONE &&
                _sourceDict[i] == null)
            {
               // Scans the team's roster slots 4 down to 1 and takes the first AI-sourced one; if
               // none is AI the controller stays empty. updateUser re-enters this check, which
               // then skips slot i because it is now filled.
               for (int j = 4; j > 0; --j)
               {
                  Player p = QuickballGame.getInstance().GameInstance.Players[(int)_gameOptions.Controls[i], j];
                  if (p.Source == PlayerSource.AI)
                  {
                     updateUser((PlayerIndex)i, p);
                     QuickballGame.getInstance().GameInstance.updateAIPlayers();
                     break;
                  }
               }
            }
         }
      }

      public void removePlayer(Player player)
      {
         for (int i = 0; i < _sourceDict.Length; ++i)
         {
            // Clears every slot holding this player, not just the first.
            if (_sourceDict[i] == player)
               _sourceDict[i] = null;
         }
      }

      public void removeUser(PlayerIndex index)
      {
         Player p = _sourceDict[(int)index];
         if (p != null)
         {
            p.Source = PlayerSource.AI;
         }
         
         _sourceDict[(int)index] = null;
      }

      public bool isPlayerControlled(Player player)
      {
         for (int i = 0; i < _sourceDict.Length; ++i)
         {
            if (_sourceDict[i] == player)
               return true;
         }
         return false;
      }

      public PlayerIndex getUserForPlayer(Player player)
      {
         for (int i = 0; i < _sourceDict.Length; ++i)
         {
            if (_sourceDict[i] == player)
               return (PlayerIndex)i;
         }
         // Also returned for an unknown player, so check isPlayerControlled first when that
         // matters.
         return PlayerIndex.One;
      }

      public Player getPlayerForUser(PlayerIndex index)
      {
         return _sourceDict[(int)index];
      }
   }
}
