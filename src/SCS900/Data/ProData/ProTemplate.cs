namespace Brimeto.SCS900.Data.ProData
{
    /// <summary>
    /// A named road template: the nodes and tie slopes of its left and right sides.
    /// </summary>
    public class ProTemplate
    {
        public ProTemplate(string name)
        {
            Name = name;
            Left = new ProTemplateSide();
            Right = new ProTemplateSide();
        }

        public string Name { get; private set; }

        public ProTemplateSide Left { get; private set; }

        public ProTemplateSide Right { get; private set; }
    }
}
