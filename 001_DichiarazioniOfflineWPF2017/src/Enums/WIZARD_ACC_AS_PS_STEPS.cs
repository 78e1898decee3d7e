namespace DichiarazioniOfflineWPF2017.Enums
{
    /// <summary>
    /// Steps of the ACC_AS_PS wizard, numbered from 0; the highest value is the last step.
    /// </summary>
    public enum WIZARD_ACC_AS_PS_STEPS
    {
        Step1_Anag = 0,
        Step2_Soggiorni = 1,
        Step3_Ricoveri = 2
    }
}
