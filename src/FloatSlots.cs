using System;
using UnityEngine;

/// <summary>
/// Provides one float value, which is an aggregation of it's multiple slot values.
/// </summary>
[Serializable]
public class FloatSlots {

	/// <summary>
	/// Raised with this instance after every SetSlot, and after resets that ask for it.
	/// </summary>
	public event Action<FloatSlots> OnValueChanged;

	[SerializeField]
	private float minValue = 0;

	[SerializeField]
	private float maxValue = 1.0f;

	/// <summary>
	/// Current aggregation of slot values.
	/// </summary>
	public float Value { get; private set; }

	public float MinValue { 
		get { return minValue; }
	}
	
	public float MaxValue {
		get { return maxValue; }
	}

	public float DefaultSlotValue { get; private set; }

	/// <summary>
	/// How value is computed from slots.
	/// </summary>
	public AggregationType AggregationType { get; private set; }

	/// <summary>
	/// Controls array size
	/// </summary>
	public int SlotsCount { get; private set; }

	/// <summary>
	/// Local variables cache, so we don't need to reallocate slot array everytime.
	/// </summary>
	private Func<float> aggregatorFunc;
	/// <summary>
	/// Holds one entry per slot. Its length is fixed at SlotsCount by the constructor.
	/// </summary>
	private float[] slots;

	/// <summary>
	/// Constructor which initializes all parameters.
	/// </summary>
	public FloatSlots(float minValue, float maxValue, float defaultSlotValue, int slotsCount, AggregationType aggregationType) {
		this.minValue = minValue;
		this.maxValue = maxValue;
		DefaultSlotValue = defaultSlotValue;
		SlotsCount = slotsCount;
		slots = new float[slotsCount];
		AggregationType = aggregationType;

		// The aggregator must be chosen before ResetAll below, which computes Value through it.
		switch (aggregationType) {
			case AggregationType.Min:
				aggregatorFunc = AggregateMin;
				break;
			case AggregationType.Max:
				aggregatorFunc = AggregateMax;
				break;
			case AggregationType.Sum:
				aggregatorFunc = AggregateSum;
				break;
			case AggregationType.Product:
				aggregatorFunc = AggregateProduct;
				break;
		}

		// Fills every slot with the default and computes the first Value.
		ResetAll(true);
	}

	/// <summary>
	/// Sets a value for a slot with slotId and calls OnValueChanged.
	/// </summary>
	public void SetSlot(int slotId, float value) {
		if (slotId < 0 || slotId >= SlotsCount) {
			Logger.LogErrorFormat(null, "Tried to set FloatSlots slot value in slotId that is out of range. Slots count: {0}, slotId: {1}",SlotsCount, slotId);
		}
		
		slots[slotId] = value;
		RefreshValue(true);
    }

	/// <summary>
	/// Resets a slot value to default and optionally calls OnValueChanged.
	/// </summary>
    public void ResetSlot(int slotId, bool callCallback) {
        slots[slotId] = DefaultSlotValue;
		RefreshValue(callCallback);
	}

	/// <summary>
	/// Resets all slots values to default and optionally calls OnValueChanged.
	/// </summary>
    public void ResetAll(bool callCallback) {
		for (int i = 0; i < SlotsCount; i++) {
			slots[i] = DefaultSlotValue;
		}

		RefreshValue(callCallback);
	}

	/// <summary>
	/// Refreshes public matched Value from slot values.
	/// </summary>
    private void RefreshValue(bool callCallback) {
		// Value always stays within [minValue, maxValue]. Example: Sum with slots 0.7 and 0.6
		// gives 1.3, which the default max clamps to 1.
		Value = Mathf.Clamp(aggregatorFunc(), minValue, maxValue);
		if(callCallback && OnValueChanged != null) {
			OnValueChanged(this);
		}
	}

	private float AggregateSum() {
		float value = 0;
		for(int i = 0; i < SlotsCount; i++) {
			value += slots[i];
        }

		return value;
	}

	private float AggregateMin() {
		// Starting at Infinity lets any slot lower it. With zero slots it stays Infinity and
		// clamps to maxValue.
		float value = Mathf.Infinity;
		for(int i = 0; i < SlotsCount; i++) {
			value = Mathf.Min(value, slots[i]);
        }

		return value;
    }

	private float AggregateMax() {
		// With zero slots this stays NegativeInfinity and clamps to minValue.
		float value = Mathf.NegativeInfinity;
		for(int i = 0; i < SlotsCount; i++) {
			value = Mathf.Max(value, slots[i]);
		}

		return value;
	}

	private float AggregateProduct() {
		// Example: slots 0.5 and 0.8 give 0.4. At least one slot is needed, since slots[0] is read
		// directly.
		float value = slots[0];
		for(int i = 1; i < SlotsCount; i++) {
			value *= slots[i];
		}

		return value;
	}
}
