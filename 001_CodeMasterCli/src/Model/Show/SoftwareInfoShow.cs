
/*
 * Six string properties for display. Each setter stores the value and then raises a change
 * notification through ModelBase with the property's own name. The notification is raised on every
 * assignment, including one that repeats the current value.
 */
namespace CodeMasterCli.Model.Show
{
    /// <summary>
    /// 界面加密狗/软件相关显示数据
    /// </summary>
    public class SoftwareInfoShow : ModelBase
    {
        /// <summary>
        /// All backing fields start null until they are set.
        /// </summary>
        private string _systemCode;
        private string _projectId;
        private string _name;
        private string _custom;
        private string _userName;
        private string _projectAddress;

        public string SystemCode
        {
            set
            {
                _systemCode = value; 
                // The name literal must match the property name exactly; renaming a property
                // without its string leaves bindings to the new name unrefreshed.
                RaisePropertyChanged("SystemCode");
            }

            get
            {
                return _systemCode;
            }
        }

        public string ProjectId
        {
            set
            {
                _projectId = value; 
                RaisePropertyChanged("ProjectId");
            }

            get
            {
                return _projectId;
            }
        }

        public string Name
        {
            set
            {
                _name = value; 
                RaisePropertyChanged("Name");
            }

            get
            {
                return _name;
            }
        }

        public string Custom
        {
            set
            {
                _custom = value; 
                RaisePropertyChanged("Custom");
            }

            get
            {
                return _custom;
            }
        }

        public string UserName
        {
            set
            {
                _userName = value; 
                RaisePropertyChanged("UserName");
            }

            get
            {
                return _userName;
            }
        }

        public string ProjectAddress
        {
            set
            {
                _projectAddress = value;
                RaisePropertyChanged("ProjectAddress");
            }

            get
            {
                return _projectAddress;
            }
        }
    }
}
