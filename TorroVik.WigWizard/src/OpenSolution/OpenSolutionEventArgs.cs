/*
 * Wraps a WigModel as event data for opening a solution, fixing it at construction and exposing it
 * read-only.
 */
using TorroVik.WigWizard.ViewModel;

namespace TorroVik.WigWizard.OpenSolution
{
    public class OpenSolutionEventArgs
    {
        private readonly WigModel _businessObject;

        public OpenSolutionEventArgs(WigModel businessObject)
        {
            // Stored as given, with no null check.
            _businessObject = businessObject;
        }

        public WigModel BusinessObject
        {
            get
            {
                return _businessObject;
            }
        }
    }
}
