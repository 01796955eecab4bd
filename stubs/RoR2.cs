// Stand-in for the game's assemblies (RoR2, RoR2.UI): the run, the local user and camera rig, character
// bodies, the interactables the minimap tracks and the game's instance lists, which the components join
// when they are added and leave when they are destroyed. The host builds its scene from these.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace RoR2
{
    public enum TeamIndex { None = -1, Neutral = 0, Player = 1, Monster = 2 }

    public enum Interactability { Disabled, ConditionsNotMet, Available }

    public static class InstanceTracker
    {
        private static readonly Dictionary<Type, System.Collections.IList> lists = new Dictionary<Type, System.Collections.IList>();

        public static List<T> GetInstancesList<T>() where T : MonoBehaviour
        {
            if (!lists.TryGetValue(typeof(T), out var list)) lists[typeof(T)] = list = new List<T>();
            return (List<T>)list;
        }

        public static void Add<T>(T instance) where T : MonoBehaviour => GetInstancesList<T>().Add(instance);
        public static void Remove<T>(T instance) where T : MonoBehaviour => GetInstancesList<T>().Remove(instance);
    }

    public class Run : MonoBehaviour
    {
        public static Run instance { get; private set; }
        private void Awake() => instance = this;
        private void OnDestroy() { if (instance == this) instance = null; }
    }

    public class LocalUser
    {
        public CameraRigController cameraRigController;
        public CharacterBody cachedBody;
    }

    public static class LocalUserManager
    {
        /// <summary>The local users, first player first; the host adds them.</summary>
        public static readonly List<LocalUser> localUsersList = new List<LocalUser>();

        public static LocalUser GetFirstLocalUser() => localUsersList.Count > 0 ? localUsersList[0] : null;
    }

    public class CameraRigController : MonoBehaviour
    {
        public Camera sceneCam;
        public GameObject target;
        public UI.HUD hud;
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex;
    }

    public class HealthComponent : MonoBehaviour
    {
        /// <summary>
        /// A settable flag that starts true in this stub; in the game alive is read-only and
        /// follows the body's health.
        /// </summary>
        public bool alive = true;
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 forward;
    }

    public class InputBankTest : MonoBehaviour
    {
        public Vector3 aimDirection;
    }

    /// <summary>A character; its team, health, direction and input are components on its object.</summary>
    public class CharacterBody : MonoBehaviour
    {
        private static readonly List<CharacterBody> instances = new List<CharacterBody>();
        public static IReadOnlyList<CharacterBody> readOnlyInstancesList => instances;

        public bool isPlayerControlled;
        public bool isBoss;

        /// <summary>
        /// Both are just the object's position here; in the game the foot and core points can lie
        /// apart from it.
        /// </summary>
        public Vector3 footPosition => transform.position;
        public Vector3 corePosition => transform.position;
        public TeamComponent teamComponent => GetComponent<TeamComponent>();
        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public CharacterDirection characterDirection => GetComponent<CharacterDirection>();
        public InputBankTest inputBank => GetComponent<InputBankTest>();

        private void Awake() => instances.Add(this);
        private void OnDestroy() => instances.Remove(this);
    }

    public class TeleporterInteraction : MonoBehaviour
    {
        private void Awake() => InstanceTracker.Add(this);
        private void OnDestroy() => InstanceTracker.Remove(this);
    }

    public class PurchaseInteraction : MonoBehaviour
    {
        public bool available = true;
        public bool isShrine;
        public bool isDrone;

        private void Awake() => InstanceTracker.Add(this);
        private void OnDestroy() => InstanceTracker.Remove(this);
    }

    public class PickupPickerController : MonoBehaviour
    {
        public bool available = true;

        private void Awake() => InstanceTracker.Add(this);
        private void OnDestroy() => InstanceTracker.Remove(this);
    }

    public class BarrelInteraction : MonoBehaviour
    {
        public bool Networkopened;

        private void Awake() => InstanceTracker.Add(this);
        private void OnDestroy() => InstanceTracker.Remove(this);
    }

    public class GenericInteraction : MonoBehaviour
    {
        public Interactability interactability = Interactability.Available;

        private void Awake() => InstanceTracker.Add(this);
        private void OnDestroy() => InstanceTracker.Remove(this);
    }

    public struct PickupIndex
    {
        public static readonly PickupIndex none = new PickupIndex(-1);
        public PickupIndex(int value) { this.value = value; }
        public readonly int value;
    }

    /// <summary>What a pickup on the ground holds.</summary>
    public struct Pickup
    {
        public PickupIndex pickupIndex;
    }

    public class GenericPickupController : MonoBehaviour
    {
        public Pickup pickup = new Pickup { pickupIndex = PickupIndex.none };

        private void Awake() => InstanceTracker.Add(this);
        private void OnDestroy() => InstanceTracker.Remove(this);
    }

    public class PickupDef
    {
        public Color baseColor;
    }

    /// <summary>Pickup definitions that the host adds, by index.</summary>
    public static class PickupCatalog
    {
        public static readonly List<PickupDef> pickupDefs = new List<PickupDef>();

        public static PickupIndex Add(PickupDef def)
        {
            pickupDefs.Add(def);
            return new PickupIndex(pickupDefs.Count - 1);
        }

        public static PickupDef GetPickupDef(PickupIndex index) =>
            index.value >= 0 && index.value < pickupDefs.Count ? pickupDefs[index.value] : null;
    }

    public class SummonMasterBehavior : MonoBehaviour { }
    public class PortalStatueBehavior : MonoBehaviour { }
    public class ShopTerminalBehavior : MonoBehaviour { }
    public class ChestBehavior : MonoBehaviour { }

    public struct LayerIndex
    {
        public static readonly LayerIndex world = new LayerIndex(8);
        private LayerIndex(int intVal) { this.intVal = intVal; }
        public readonly int intVal;
        public int mask => 1 << intVal;
    }
}

namespace RoR2.UI
{
    public class HUD : MonoBehaviour
    {
        public GameObject mainContainer;
    }

    public class ChatBox : MonoBehaviour
    {
        public static ChatBox instance { get; private set; }
        public bool showInput;
        private void Awake() => instance = this;
        private void OnDestroy() { if (instance == this) instance = null; }
    }

    public class ConsoleWindow : MonoBehaviour
    {
        public static ConsoleWindow instance { get; private set; }
        private void Awake() => instance = this;
        private void OnDestroy() { if (instance == this) instance = null; }
    }

    public class HGTextMeshProUGUI : TextMeshProUGUI { }
}
