/// <summary>
/// The lab: it turns a bed's analysis sample into the "result" and tells the patient's bed, whose
/// order cloud then asks for the result.
/// </summary>
public class HH_ConverterLab : HH_Converter {

    protected override void OnConverted(HH_Patient targetPatient) {
        ((HH_Bed)targetPatient.currBed).OnLabReceiveAnalysis();
    }
}
