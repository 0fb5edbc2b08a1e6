namespace Brimeto.Notelib.Units
{
    /// <summary>
    /// The linear units of a job, as OpenWOWorkflowArgs.SurveyUnit numbers them.
    /// </summary>
    public enum SurveyUnits
    {
        Meters,
        InternationalFeet,
        USSurveyFeet
    }
}
