// Stand-in for the Steamworks client library (Facepunch-style API): an in-memory local Steam client.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamClient
    {
        public static bool IsValid { get; private set; }
        public static bool IsLoggedOn => IsValid;
        public static uint AppId { get; private set; }
        // Host switch: when false, Init throws as it does when no Steam client is running.
        public static bool ClientRunning = true;

        public static void Init(uint appid, bool asyncCallbacks = true)
        {
            if (!ClientRunning) throw new Exception("Steam is not running");
            AppId = appid;
            IsValid = true;
        }

        // Clears every piece of state (tests call it).
        public static void Shutdown()
        {
            IsValid = false;
            AppId = 0;
            ClientRunning = true;
            SteamUserStats.store.Clear();
            SteamUtils.overlayEnabled = true;
            SteamInput.Unplug();
            SteamInput.RunFrame();
        }
    }

    public static class SteamUserStats
    {
        internal static readonly Dictionary<string, bool> store = new Dictionary<string, bool>();
    }

    public enum OverlayToStoreFlag { None = 0, AddToCart = 1, AddToCartAndShow = 2 }

    public static class SteamFriends
    {
        public static void OpenOverlay(string type)
        {
            Console.WriteLine("Steam overlay: " + type);
        }

        public static void OpenStoreOverlay(uint id, OverlayToStoreFlag overlayToStoreFlag = OverlayToStoreFlag.None)
        {
            Console.WriteLine("Steam overlay: store page of app " + id +
                (overlayToStoreFlag == OverlayToStoreFlag.None ? "" : " (" + overlayToStoreFlag + ")"));
        }
    }

    public static class SteamUtils
    {
        internal static bool overlayEnabled = true;
        // True while the client is valid, unless the host turns the overlay off.
        public static bool IsOverlayEnabled
        {
            get => SteamClient.IsValid && overlayEnabled;
            set => overlayEnabled = value;
        }
    }

    public enum InputType
    {
        Unknown, SteamController, XBox360Controller, XBoxOneController, GenericGamepad,
        PS4Controller, SwitchProController, PS3Controller, PS5Controller, SteamDeckController
    }

    public struct Controller
    {
        public Controller(InputType inputType) { InputType = inputType; }
        public InputType InputType { get; }
        public override string ToString() => InputType.ToString();
    }

    public static class SteamInput
    {
        static readonly List<Controller> plugged = new List<Controller>();
        static Controller[] connected = new Controller[0];

        // Host calls: connect a controller / disconnect all. Seen from the next RunFrame.
        public static void Plug(Controller controller) => plugged.Add(controller);
        public static void Unplug() => plugged.Clear();

        // Polls the devices: Controllers reports what was connected at the last RunFrame.
        public static void RunFrame() => connected = SteamClient.IsValid ? plugged.ToArray() : new Controller[0];

        public static IEnumerable<Controller> Controllers => connected;
    }
}

namespace Steamworks.Data
{
    public struct Achievement
    {
        readonly string id;

        public Achievement(string name) { id = name; }

        public bool State => SteamClient.IsValid && SteamUserStats.store.TryGetValue(id, out var s) && s;

        // Unlocks it; the overlay shows a notification the first time.
        public bool Trigger(bool apply = true)
        {
            if (!SteamClient.IsValid || string.IsNullOrEmpty(id)) return false;
            if (!State) Console.WriteLine("Steam overlay: achievement unlocked: " + id);
            SteamUserStats.store[id] = true;
            return true;
        }

        public bool Clear()
        {
            if (!SteamClient.IsValid || string.IsNullOrEmpty(id)) return false;
            SteamUserStats.store[id] = false;
            return true;
        }

        public override string ToString() => id;
    }
}
