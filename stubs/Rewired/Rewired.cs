// Stand-in for the Rewired input library: controllers the host plugs in, players and their layout rule sets.
using System.Collections.Generic;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

    public class Controller
    {
        public ControllerType type;
        public string name;
        public int id;
    }

    public static class ReInput
    {
        public static ControllerHelper controllers { get; } = new ControllerHelper();
        public static PlayerHelper players { get; } = new PlayerHelper();

        // Host call: no controllers, no players.
        public static void Reset()
        {
            controllers.all.Clear();
            players.byId.Clear();
        }

        public class ControllerHelper
        {
            internal readonly List<Controller> all = new List<Controller>();

            public int joystickCount => Count(ControllerType.Joystick);

            // Host call: connects a device; its id is its index among controllers of its type.
            public Controller Plug(ControllerType type, string name)
            {
                var c = new Controller { type = type, name = name, id = Count(type) };
                all.Add(c);
                return c;
            }

            public Controller GetController(ControllerType type, int index)
            {
                int n = 0;
                foreach (var c in all)
                    if (c.type == type && n++ == index) return c;
                return null;
            }

            int Count(ControllerType type)
            {
                int n = 0;
                foreach (var c in all) if (c.type == type) n++;
                return n;
            }
        }

        public class PlayerHelper
        {
            internal readonly Dictionary<int, Player> byId = new Dictionary<int, Player>();

            /// <summary>
            /// Any id gets a player, created on first request, unlike Rewired, which returns null
            /// for an id that no player was defined with.
            /// </summary>
            public Player GetPlayer(int playerId)
            {
                if (!byId.TryGetValue(playerId, out var p)) byId[playerId] = p = new Player(playerId);
                return p;
            }
        }
    }

    public class Player
    {
        public readonly int id;
        public readonly ControllerHelper controllers = new ControllerHelper();

        public Player(int id) { this.id = id; }

        public class ControllerHelper
        {
            public readonly MapHelper maps = new MapHelper();

            public class MapHelper
            {
                public readonly ControllerMapLayoutManager layoutManager = new ControllerMapLayoutManager();
            }
        }
    }

    public class ControllerMapLayoutManager
    {
        public List<RuleSet> ruleSets = new List<RuleSet>();
        public int appliedCount;
        // The rule sets that were enabled at the last Apply: changing enabled takes effect only on Apply.
        public List<RuleSet> appliedRuleSets = new List<RuleSet>();

        /// <summary>
        /// Only counts the call and records the enabled rule sets, whereas Rewired's layout manager
        /// loads and changes the player's controller maps; this stub touches no map.
        /// </summary>
        public void Apply()
        {
            appliedCount++;
            appliedRuleSets = ruleSets.FindAll(r => r != null && r.enabled);
        }

        public class RuleSet
        {
            public bool enabled;
            public int id;
        }
    }
}
