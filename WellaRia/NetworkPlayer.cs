/*
 * Holds one player's lobby and session state: host and ready flags, character, level and colour
 * choices, the associated Gamer, the Input that supplies the controller index, and an untyped
 * player object set by the game. Most members are plain get/set storage. ResetLobbyData restores
 * the lobby defaults, and GetSignedInGamer finds the signed-in profile through the player's Input.
 */
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace WellaRia
{
    public class NetworkPlayer
    {

        private bool active;
        private bool ready;
        private bool machineHost;
        private bool networkHost;
        private bool startGame;
        private bool local;
        private byte character;
        private byte level;
        private bool signInGuideActive = false;
        private Vector2 lobbyPosition;
        private Color colour;

        private Gamer gamer;

        public bool IsSignedInActive = false;
        public bool IsProfileActive = false;
        public StorageDevice storageDevice;
        public object playerSaveData;

        private SignedInGamer signedInGamer;

        private SynchroniseState syncState;

        /// <summary>
        /// Stored as object, so callers of GetPlayer cast it back to the game's own type.
        /// </summary>
        private object player;

        private Input input;

        public bool IsMachineHost
        {
            get { return machineHost; }
            set { machineHost = value; }
        }

        public bool IsNetworkHost
        {
            get { return networkHost; }
            set { networkHost = value; }
        }

        public bool IsActive
        {
            get { return active; }
            set { active = value; }
        }

        public bool HasStartedGame
        {
            get { return startGame; }
            set { startGame = value; }
        }

        public bool IsReady
        {
            get { return ready; }
            set { ready = value; }
        }

        public byte CharacterChoice
        {
            get { return character; }
            set { character = value; }
        }

        public byte LevelChoice
        {
            get { return level; }
            set { level = value; }
        }

        public Color Colour
        {
            get { return colour; }
            set { colour = value; }
        }

        public NetworkGamer NetworkGamer
        {
            // Returns null when the stored Gamer is not a NetworkGamer, such as a local gamer set
            // through the Gamer property.
            get { return gamer as NetworkGamer; }
            set { gamer = value; }
        }

        public Gamer Gamer
        {
            get { return gamer; }
            set { gamer = value; }
        }

        public Vector2 LobbyPosition
        {
            get { return lobbyPosition; }
            set { lobbyPosition = value; }
        }

        public bool IsLocal
        {
            get { return local; }
            set { local = value; }
        }

        public SynchroniseState SyncState
        {
            get { return syncState; }
            set { syncState = value; }
        }

        public int SyncAmount { get; set; }

        public GamerProfile Profile { get; set; }
        public bool NextWaveConfirmation { get; set; } 

        public bool SignInGuideActive
        {
            get { return signInGuideActive; }
            set { signInGuideActive = value; }
        }
        
      
        public NetworkPlayer()
        {
            ResetLobbyData();
        }

        public NetworkPlayer (NetworkGamer ng)
        {
            // The gamer is stored before ResetLobbyData and survives it. IsLocal still ends up
            // true, even for a remote gamer, until it is set otherwise.
            gamer = ng;
            ResetLobbyData();

            IsProfileActive = false;
            IsSignedInActive = false;
  
        }

        public void ResetLobbyData()
        {
            // Resets only these fields; level, host flags, HasStartedGame, sync state, gamer and
            // input keep their values.
            active = false;
            character = 0;
            colour = Color.White;
            ready = false;
            IsSignedInActive = false;
            IsProfileActive = false;
            local = true;
        }

        

        public SignedInGamer GetSignedInGamer()
        {
            // SetInput must be called first or this throws NullReferenceException; the
            // SignedInGamers lookup yields null when no gamer is signed in at that controller
            // index.
            return SignedInGamer.SignedInGamers[input.GetPlayerIndex()];
        }

        public void SetInput(Input input)
        {
            this.input = input;
        }

        public Input GetInput()
        {
            return input;
        }

        public void SetPlayer(object player)
        {
            this.player = player;
        }

        public object GetPlayer()
        {
            return player;
        }

        public void CleanUp()
        {
            // Drops only the player object; the input, gamer and lobby flags remain set.
            player = null;
        }
    }
}
