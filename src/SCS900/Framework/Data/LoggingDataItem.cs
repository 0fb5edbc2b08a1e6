namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A value written into the log: a job object by its name, anything else by its text.
    /// </summary>
    public class LoggingDataItem
    {
        private readonly object value;

        public LoggingDataItem(object value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            IGCShapeObject shapeObject = value as IGCShapeObject;
            return shapeObject != null ? "object " + shapeObject[PointAttributes.Name] : string.Concat(value);
        }
    }
}
