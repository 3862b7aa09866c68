/*
 * Wraps one DataSetInfo and, when constructed, gives it new options, a new schedule and empty
 * exclusion, item and history lists.
 */
using System.Collections;

namespace ELVOFEN
{
    public class BBDataSet
    {
        public DataSetInfo DSInfo;

        public BBDataSet()
        {
            DSInfo.Opts = new DataSetOptions();

            DSInfo.Schedule = new DataSetSchedule();

            DSInfo.Exclusions = new ArrayList();

            DSInfo.Items = new ArrayList();

            DSInfo.Historys = new ArrayList();
        }
    }
}
