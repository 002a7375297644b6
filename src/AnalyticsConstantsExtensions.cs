using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The label an analytics enum member is sent under, e.g. [AnalyticsCustomString("Score")] SCORE.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class AnalyticsCustomStringAttribute : Attribute
{
    public string Value { get; private set; }

    public AnalyticsCustomStringAttribute(string value)
    {
        Value = value;
    }
}

public static class AnalyticsConstantsExtensions
{
    private static readonly Dictionary<Enum, string> _labels = new Dictionary<Enum, string>();

    /// <summary>
    /// The label from the member's [AnalyticsCustomString]; a member without one is sent under its
    /// own name. Labels are read once per member and kept.
    /// </summary>
    public static string ToCustomStr(this Enum value)
    {
        string label;
        if (_labels.TryGetValue(value, out label))
        {
            return label;
        }

        label = value.ToString();
        FieldInfo field = value.GetType().GetField(label, BindingFlags.Public | BindingFlags.Static);
        if (field != null)
        {
            AnalyticsCustomStringAttribute attribute = field.GetCustomAttribute<AnalyticsCustomStringAttribute>();
            if (attribute != null)
            {
                label = attribute.Value;
            }
        }
        _labels[value] = label;
        return label;
    }
}
