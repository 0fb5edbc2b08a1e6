namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>Makes the check point of an inspection from the design point measured.</summary>
    public delegate IGCCheckPoint CreateCheckPointCallback(IGCPoint designPoint);
}
