/// <summary>
/// The nurse brings the source item of a conversion and leaves with its result; the result keeps
/// the patient the source was for.
/// </summary>
public class HH_Converter : HH_NurseInteractiveObject {

    public HH_ConverterResult[] Conversions;

    public override bool OnNurseInteraction() {
        base.OnNurseInteraction();
        foreach (HH_ConverterResult conversion in Conversions) {
            HH_Patient targetPatient;
            if (HH_Nurse.Instance.RemoveItem(conversion.sourceID, out targetPatient)) {
                conversion.resultItem.TargetPatient = targetPatient;
                HH_Nurse.Instance.AddItem(conversion.resultItem.gameObject);
                OnConverted(targetPatient);
                return true;
            }
        }
        return false;
    }

    protected virtual void OnConverted(HH_Patient targetPatient) {
    }
}
