using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.ProData
{
    /// <summary>
    /// Edits the template stations of a keyed-in road: activated on a road's HAL at a station.
    /// </summary>
    public interface IKeyInRoadTemplateEditor
    {
        /// <summary>Starts editing the station of the road's HAL; false when the job has no such road.</summary>
        bool Activate(int roadId, int halId, double station);

        /// <summary>The active station applies no template from now on.</summary>
        void DeleteTemplate();

        void Deactivate();

        /// <summary>Removes the station last activated, with its cross lines, from the road.</summary>
        void DeleteXLinesAtStation();

        /// <summary>
        /// Holds the section's named nodes (each side's, out from the centre line, as offset and
        /// elevation difference from it) and its tie slopes; false when it has no centre line node.
        /// </summary>
        bool AddXSection(IGCXSection xsection);

        /// <summary>The active station applies the template of that name from now on; null, none.</summary>
        void UpdateTemplateName(string templateName);

        /// <summary>The template the active station applies, new or not, takes the section held.</summary>
        void UpdateXLinesAtStation();

        /// <summary>The template of that name takes the section held; the stations applying it change from the station on.</summary>
        void ExportTemplate(string templateName, double station);
    }
}
