/*
 * Creates fresh, empty isoline and isoline setup objects behind their interfaces.
 */
namespace DM
{
	public class IsolineSetupDMFactory: IIsolineSetupDMFactory
	{
		public IIsolineDM CreateIsolineDM()
		{
			return new IsolineDM();
		}

		public IIsolineSetupDM CreateIsolineSetupDM()
		{
			return new IsolineSetupDM();
		}
	}
}
