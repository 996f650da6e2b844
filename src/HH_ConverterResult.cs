using System;

/// <summary>
/// A converter turns an item with ID sourceID into resultItem.
/// </summary>
[Serializable]
public class HH_ConverterResult {

    public string sourceID;
    public HH_Item resultItem;
}
