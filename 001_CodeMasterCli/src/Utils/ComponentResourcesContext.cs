/*
 * Turns a camera component id into display text: a localized camera type name, a fixed English
 * type name, or a localized title for the add-camera window. Localized text comes from the
 * LanguageResources singleton by resource key. Each method handles the same four ids (40001,
 * 40002, 41001, 44001). Any other id returns string.Empty, so callers get a blank label rather
 * than an exception.
 */
using CodeMasterCli.Model.ResourcesManger;

namespace CodeMasterCli.Utils
{
    public class ComponentResourcesContext : SingleInstance<ComponentResourcesContext>
    {
        /// <summary>
        /// Looks up a localized name by resource key, for example 40002 gives the SmartCameraTitle
        /// resource converted to a string.
        /// </summary>
        public string GetCameraTypeName(int componentId)
        {
            string result = string.Empty;
            switch (componentId)
            {
                case 40001:
                    result = SingleInstance<LanguageResources>.GetInstance().GetResource("IndustryCameraTitle").ToString();
                    break;
                case 40002:
                    result = SingleInstance<LanguageResources>.GetInstance().GetResource("SmartCameraTitle").ToString();
                    break;
                case 41001:
                    result = SingleInstance<LanguageResources>.GetInstance().GetResource("VolCamera").ToString();
                    break;
                case 44001:
                    result = SingleInstance<LanguageResources>.GetInstance().GetResource("PanoCameraTitle").ToString();
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns fixed English text that does not depend on the current language, for example
        /// 41001 gives "Vol Camera". Ids outside the four cases, including 44002, give
        /// string.Empty.
        /// </summary>
        public string GetCameraTypeEnName(int componentId)
        {
            string result = string.Empty;
            switch (componentId)
            {
                case 40001:
                    result = "Industry Camera";
                    break;
                case 40002:
                    result = "Smart Camera";
                    break;
                case 41001:
                    result = "Vol Camera";
                    break;
                case 44001:
                    result = "Pano Camera";
                    break;
                default:
                    break;
            }
            return result;
        }
        /// <summary>
        /// Covers the same four ids as the other methods but uses the ListTitle resource keys; the
        /// case order has no effect on the result.
        /// </summary>
        public string GetAddCameraWindowTitleText(int componentId)
        {
            string result = string.Empty;
            switch (componentId)
            {
                case 41001:
                    result = SingleInstance<LanguageResources>.GetInstance().GetResource("VolCameraListTitle").ToString();
                    break;
                case 40002:
                    result = SingleInstance<LanguageResources>.GetInstance().GetResource("SmartCameraListTitle").ToString();
                    break;
                case 40001:
                    result = SingleInstance<LanguageResources>.GetInstance().GetResource("IndustryCameraListTitle").ToString();
                    break;
                case 44001:
                    result = SingleInstance<LanguageResources>.GetInstance().GetResource("PanoCameraListTitle").ToString();
                    break;
                default:
                    break;
            }
            return result;
        }
    }
}
