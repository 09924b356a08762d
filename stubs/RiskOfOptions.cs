// Stand-in for the optional Risk of Options mod: its settings page keeps the mod description and each option
// (its config entry and slider settings) so the host can show the page. It is not the mod.
using System.Collections.Generic;
using BepInEx.Configuration;
using RiskOfOptions.OptionConfigs;
using RiskOfOptions.Options;

namespace RiskOfOptions
{
    public static class ModSettingsManager
    {
        public static string description;
        public static readonly List<BaseOption> options = new List<BaseOption>();

        public static void SetModDescription(string modDescription) => description = modDescription;
        /// <summary>
        /// This only appends the option to a list. Risk of Options itself registers it on the
        /// calling plug-in's settings page.
        /// </summary>
        public static void AddOption(BaseOption option) => options.Add(option);
    }
}

namespace RiskOfOptions.OptionConfigs
{
    public class StepSliderConfig
    {
        public float min, max, increment;
        public string FormatString;
        public override string ToString() => $"slider {min}-{max} step {increment} {FormatString}";
    }

    public class IntSliderConfig
    {
        public int min, max;
        public override string ToString() => $"slider {min}-{max}";
    }
}

namespace RiskOfOptions.Options
{
    public abstract class BaseOption
    {
        public ConfigEntryBase entry;
        public object config;
        public override string ToString() => $"[{entry.Section}] {entry.Key} = {entry.BoxedValue} ({GetType().Name}{(config != null ? ", " + config : "")})";
    }

    public class CheckBoxOption : BaseOption
    {
        public CheckBoxOption(ConfigEntry<bool> configEntry) => entry = configEntry;
    }

    public class StringInputFieldOption : BaseOption
    {
        public StringInputFieldOption(ConfigEntry<string> configEntry) => entry = configEntry;
    }

    public class StepSliderOption : BaseOption
    {
        public StepSliderOption(ConfigEntry<float> configEntry, StepSliderConfig sliderConfig) { entry = configEntry; config = sliderConfig; }
    }

    public class IntSliderOption : BaseOption
    {
        public IntSliderOption(ConfigEntry<int> configEntry, IntSliderConfig sliderConfig) { entry = configEntry; config = sliderConfig; }
    }
}
