using System;
using Sage.Activation;
using Sage.Diagnostics;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// Shell task activation information object.  It encapsulates the activation information for the tasks of mapped files.
    /// </summary>
    public class TaskActivationInfo
    {
        #region Private Data Members
        /// <summary>
        /// Only "DOT_NET" and "COM" are accepted, and the match is case-sensitive; Validate throws
        /// for any other value.
        /// </summary>
        private string _activationType;
        private string _assembly;
        private string _type;
        private string _progId;
        #endregion
        #region Constructors And Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="TaskActivationInfo"/> class.
        /// </summary>
        /// <param name="activationType">Type of the activation.</param>
        /// <param name="assembly">The assembly.</param>
        /// <param name="type">The type.</param>
        /// <param name="progId">The prog id.</param>
        public TaskActivationInfo(string activationType, string assembly, string type, string progId)
        {
            _activationType = activationType;
            _assembly = assembly;
            _type = type;
            _progId = progId;
            // Validation in the constructor means an instance always has the fields its activation
            // type needs.
            Validate();
        }
        #endregion
        #region Public Members
        /// <summary>
        /// Creates the task.
        /// </summary>
        /// <returns>
        /// <see cref="ITask" />
        /// </returns>
        public ITask CreateTask()
        {
            //Create the object with the proper activation type.
            ITask task = null;
            try
            {
                // No default branch is needed here: Validate has already rejected other activation
                // types, so task is never left null by the switch.
                switch (_activationType)
                {
                    case "DOT_NET":
                        task = (ITask)TypeFactory.CreateDotNetComponent(_assembly, _type);
                        break;
                    case "COM":
                        task = (ITask)TypeFactory.CreateCOMComponent(_progId);
                        break;
                }
            }
            catch (Exception ex)
            {
                string message = string.Format(Strings.ErrorCreatingTaskFormat, ex.Message);
                EventLogger.WriteMessage("ShellActivationInfo", message, MessageType.Error);
                // Rethrowing with "throw ex" resets the stack trace to this method; the failure is
                // logged before it propagates.
                throw ex;
            }

            //Return the task to the caller.
            return task;
        }
        #endregion
        #region Helpers
        private void Validate()
        {
            // Validate all parameters of the constructor.
            ArgumentValidator.ValidateNonEmptyString(_activationType, "activationType", "ShellTaskActivationInfo");

            switch (_activationType)
            {
                case "DOT_NET":
                    // Validate the fields used for .NET components.
                    ArgumentValidator.ValidateNonEmptyString(_assembly, "assembly", "ShellTaskActivationInfo");
                    // Only the fields for the chosen activation type are checked; for example a
                    // COM entry may omit Assembly and Type.
                    ArgumentValidator.ValidateNonEmptyString(_type, "type", "ShellActivationInfo");
                    break;
                case "COM":
                    // Validate fields used for only COM components.
                    ArgumentValidator.ValidateNonEmptyString(_progId, "progId", "ShellActivationInfo");
                    break;
                default:
                    // Log and throw.
                    string message = string.Format(Strings.UnknownActivationTypeFormat, _activationType);
                    // An unknown type is logged as well as thrown, because FileMonitorTaskFolder
                    // swallows this exception when mapping files.
                    EventLogger.WriteMessage("ShellActivationInfo", message, MessageType.Error);
                    throw new ArgumentException(message, "activationType");
            }
        }
        #endregion
    }
}
