using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Represents a station that is slated to have a template applied. 
    /// </summary>
    public class TemplateStation
    {
        /// <summary>
        /// Readonly so the pairing of station and template stays fixed for the life of the
        /// instance; a different template means a new instance.
        /// </summary>
        private readonly StationPoint _stationPoint;
        private readonly string _templateName;

        /// <summary>
        /// Gets the the station point of the station for which the template will be applied.
        /// </summary>
        /// <remarks>
        /// The station in this station point is normalized to be in the domain of the alignment to 
        /// which it belongs.  For example if the alignment's start and end station are 0 and 100
        /// respectively then the station in the station point would be between 0 and 100.
        /// Neither the station's value nor the station are adjusted to fit the alignment backwards increasing
        /// formatted station formatting values.
        /// </remarks>
        /// <value>The station point</value>
        public StationPoint StationPoint
        {
            get { return _stationPoint; }
        }


        /// <summary>
        /// Gets the name of the template that will be applied to the station.
        /// </summary>
        /// <value>The name of the template.</value>
        public string TemplateName
        {
            get { return _templateName; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateStation"/> class.
        /// </summary>
        /// <param name="stationPoint">The station at which the template will be applied.</param>
        /// <param name="templateName">Name of the template.</param>
        public TemplateStation(StationPoint stationPoint, string templateName)
        {
            // Both values are stored as given with no null check, and the class exposes no
            // setters, so a station's template cannot be changed after construction.
            _stationPoint = stationPoint;
            _templateName = templateName;
        }
    }
}
