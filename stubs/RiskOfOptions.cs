// Stand-in for the options-menu plug-in (RiskOfOptions): keeps the mod description and every option
// added, in order, each with its entry and its configuration. No menu is drawn.
using System.Collections.Generic;
using BepInEx.Configuration;
using RiskOfOptions.Options;
using UnityEngine;

namespace RiskOfOptions
{
    public static class ModSettingsManager
    {
        public static string Description { get; private set; }
        public static readonly List<BaseOption> Options = new List<BaseOption>();

        public static void SetModDescription(string description) => Description = description;
        /// <summary>
        /// Only appends the option here; RiskOfOptions also adds it to its in-game settings menu.
        /// </summary>
        public static void AddOption(BaseOption option) => Options.Add(option);
    }
}

namespace RiskOfOptions.OptionConfigs
{
    public class BaseOptionConfig { }

    public class SliderConfig : BaseOptionConfig
    {
        public float min;
        public float max;
        public string FormatString;
    }

    public class IntSliderConfig : BaseOptionConfig
    {
        public int min;
        public int max;
    }
}

namespace RiskOfOptions.Options
{
    using RiskOfOptions.OptionConfigs;

    public abstract class BaseOption
    {
        protected BaseOption(ConfigEntryBase entry, BaseOptionConfig config) { Entry = entry; Config = config; }
        public ConfigEntryBase Entry { get; }
        public BaseOptionConfig Config { get; }
    }

    public class CheckBoxOption : BaseOption { public CheckBoxOption(ConfigEntry<bool> entry) : base(entry, null) { } }
    public class KeyBindOption : BaseOption { public KeyBindOption(ConfigEntry<KeyboardShortcut> entry) : base(entry, null) { } }
    public class ColorOption : BaseOption { public ColorOption(ConfigEntry<Color> entry) : base(entry, null) { } }
    public class ChoiceOption : BaseOption { public ChoiceOption(ConfigEntryBase entry) : base(entry, null) { } }
    public class SliderOption : BaseOption { public SliderOption(ConfigEntry<float> entry, SliderConfig config) : base(entry, config) { } }
    public class IntSliderOption : BaseOption { public IntSliderOption(ConfigEntry<int> entry, IntSliderConfig config) : base(entry, config) { } }
}
