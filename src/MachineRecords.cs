/*
 * Declares two types with no members; TreatmentMachine is visible only inside its assembly.
 */
namespace DM
{
    public class TransformInformation
    {
    }

    internal class TreatmentMachine
    {
    }
}
