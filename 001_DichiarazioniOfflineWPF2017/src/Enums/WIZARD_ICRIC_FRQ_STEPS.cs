namespace DichiarazioniOfflineWPF2017.Enums
{
    /// <summary>
    /// Steps of the ICRIC Frequenza wizard, numbered from 0; the highest value is the last step.
    /// </summary>
    public enum WIZARD_ICRIC_FRQ_STEPS
    {
        Step1_Genitore_Rapp = 0,
        Step2_AltroGenitore = 1,
        Step3_Ricovero = 2,
        Step4_Frequenza = 3
    }
}
