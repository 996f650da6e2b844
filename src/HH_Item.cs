using UnityEngine;

/// <summary>
/// Something the nurse carries on her tray and beds order. A personal item belongs to its
/// TargetPatient and serves only that patient.
/// </summary>
public class HH_Item : MonoBehaviour {

    public enum ItemType {
        UniversalItem,
        PersonalItem,
        Trash
    }

    public enum ItemMaterial {
        Glass,
        Metal,
        Paper,
        Plastic
    }

    public string ID;
    public ItemType itemType;
    public ItemMaterial itemMaterial;
    public bool isMedicament;
    public int Price;

    [HideInInspector]
    public HH_Patient TargetPatient;

    private float ageStartTime;

    public void ResetAge() {
        ageStartTime = Time.time;
    }

    /// <summary>
    /// Seconds since ResetAge, which the nurse calls when she takes the item.
    /// </summary>
    public float GetAge() {
        return Time.time - ageStartTime;
    }
}
