namespace DM
{
    /// <summary>
    /// Isoline setup DM factory
    /// </summary>
    public interface IIsolineSetupDMFactory
    {
        IIsolineDM CreateIsolineDM();
        IIsolineSetupDM CreateIsolineSetupDM();
    }
}
