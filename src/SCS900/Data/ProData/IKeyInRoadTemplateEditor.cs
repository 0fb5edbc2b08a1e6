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
    }
}
