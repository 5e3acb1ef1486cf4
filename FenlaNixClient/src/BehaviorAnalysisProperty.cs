/*
 * Holds one behavior analysis result in public fields, which Clear resets so a new or reused
 * instance starts empty.
 */
namespace FenlaNix.Client
{
    public class BehaviorAnalysisProperty
    {
        public string strEventType;
        public bool bAlerted;
        public string strCrossDirection;

        public BehaviorAnalysisProperty()
        {
            // Calling Clear here means the strings start as empty strings, never null.
            Clear();
        }

        public void Clear()
        {
            strEventType = string.Empty;
            bAlerted = false;
            strCrossDirection = string.Empty;
        }
    }
}
