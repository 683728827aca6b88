namespace DM
{
    /// <summary>
    /// The geometry of a dose volume; the caller's data provider implements it.
    /// </summary>
    public interface IGeometryVolume<T>
    {
    }
}
