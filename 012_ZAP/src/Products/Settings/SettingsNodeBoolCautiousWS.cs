using ZAP.Core;

namespace Products.Settings
{
    /// <summary>
    /// Bool confirm node that puts "No" at index 0 and stays on the page after acting.
    /// </summary>
    public class SettingsNodeBoolCautiousWS : SettingsNodeBoolWithStatus
    {
        // The user probably does not want to do this, and should be
        // given a chance to back out by being invited to choose [No]
        public SettingsNodeBoolCautiousWS()
        {
            IndexFalseOffNo = 0;
            IndexTrueOnYes = 1;
            // Keeps the page open after the action, so the subclass decides whether to navigate.
            PopAfterAction = false;
        }
    }
}
