/*
 * Defines property attributes that carry data for inspector drawing: a chosen set of mission types
 * as names and integer values, a list of names for a probability distribution, and a shader
 * keyword for a toggle.
 */
using UnityEngine;

public class MissionTypeAttribute : PropertyAttribute {
    public string[] labels;
    public int[] values;

    /// <summary>
    /// Fills two parallel arrays so labels[i] is the enum name and values[i] the integer of the
    /// same mission type, in the order given.
    /// </summary>
    public MissionTypeAttribute(params MissionType[] values) {
        int count = values.Length;

        this.labels = new string[count];
        this.values = new int[count];

        for (int i = 0; i < count; i++) {
            this.labels[i] = values[i].ToString();
            this.values[i] = (int)values[i];
        }
    }
}

public class ProbabilitiesDistributionAttribute : PropertyAttribute {
    public string[] names;
    public ProbabilitiesDistributionAttribute(params string[] names) {
        this.names = names;
    }
}

public class ShaderFeatureToggle : PropertyAttribute {
    public string Keyword;
    public ShaderFeatureToggle(string keyword) {
        this.Keyword = keyword;
    }
}
