namespace DichiarazioniOfflineWPF2017.Enums
{
    /// <summary>
    /// Steps of the ICLAV wizard, numbered from 0; the highest value is the last step.
    /// </summary>
    public enum WIZARD_ICLAV_STEPS
    {
        Step1_Anag = 0,
        Step2_AttLav = 1
    }
}
