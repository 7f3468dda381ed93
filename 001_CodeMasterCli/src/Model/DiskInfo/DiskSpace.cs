/*
 * Holds one disk's name, space text and warning state for binding, and raises a change
 * notification whenever a shown value is set.
 */
using System;

namespace CodeMasterCli.Model.DiskInfo
{
    public class DiskSpace : ModelBase
    {
        public string StrDiskName
        {
            get { return _strDiskName; }

            set
            {
                _strDiskName = value;
                RaisePropertyChanged("StrDiskName");
            }
        }

        public string StrDiskSpace
        {
            get { return _strDiskSpace; }

            set
            {
                _strDiskSpace = value;
                RaisePropertyChanged("StrDiskSpace");
            }
        }

        public Boolean Warning
        {
            get { return _warning; }

            set
            {
                _warning = value;
                // Warning raises no notification of its own. It sets StrDiskSpaceColor instead,
                // which does raise one, so bindings to the color update. In ARGB, "#FFE80000" is
                // an opaque red and the default "#50FFFFFF" is a semi-transparent white.
                StrDiskSpaceColor = value ? "#FFE80000" : "#50FFFFFF";
            }
        }

        public string StrDiskSpaceColor
        {
            get { return _strDiskSpaceColor; }

            set
            {
                _strDiskSpaceColor = value;
                RaisePropertyChanged("StrDiskSpaceColor");
            }
        }

        private string _strDiskName = "";
        private string _strDiskSpace = "";
        private Boolean _warning = false;
        private string _strDiskSpaceColor = "#50FFFFFF";
    }
}
