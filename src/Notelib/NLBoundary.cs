namespace Brimeto.Notelib
{
    /// <summary>
    /// The box that holds a set of locations: its least and greatest x, y and z.
    /// </summary>
    public class NLBoundary
    {
        public NLBoundary(NLLocation minLoc, NLLocation maxLoc)
        {
            MinLoc = minLoc;
            MaxLoc = maxLoc;
        }

        public NLLocation MinLoc { get; private set; }

        public NLLocation MaxLoc { get; private set; }
    }
}
