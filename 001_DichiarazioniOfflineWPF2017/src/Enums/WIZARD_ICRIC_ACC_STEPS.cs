namespace DichiarazioniOfflineWPF2017.Enums
{
    /// <summary>
    /// Steps of the ICRIC Accompagnamento wizard, numbered from 0; the highest value is the last
    /// step.
    /// </summary>
    public enum WIZARD_ICRIC_ACC_STEPS
    {
        Step1_Anag = 0,
        Step2_Ricoveri = 1
    }
}
