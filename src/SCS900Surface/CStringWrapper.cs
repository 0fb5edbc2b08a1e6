namespace SCS900SurfaceUnmanaged
{
    /// <summary>
    /// A text handed back by the surface library.
    /// </summary>
    public class CStringWrapper
    {
        private readonly string text;

        public CStringWrapper(string text)
        {
            this.text = text;
        }

        public string GetText()
        {
            return text;
        }
    }
}
