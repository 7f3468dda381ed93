/*
 * Builds an id-to-name map of the enabled components among the two ids 43001 and 10003. It takes
 * the component list JSON from ComponentSDKManager, logs it, and deserializes it with Json.NET. It
 * then keeps only those two ids whose enable flag is set. Any failure is logged, and the
 * dictionary is returned as filled so far.
 */
using CodeMasterCli.Model.CoreBusiness;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CodeMasterCli.Utils
{
    public class ComponentInfoHandler : SingleInstance<ComponentInfoHandler>
    {
        public Dictionary<int, string> GetDynamicComponentDic()
        {
            Dictionary<int, string> ret = new Dictionary<int, string>();
            try
            {           
                string result = ComponentSDKManager.GetComponentList();
                SingleInstance<Logger>.GetInstance().log.Debug(result);
                if (result != null)
                {
                    var model = JsonConvert.DeserializeObject<ComponentListModelResult>(result);
                    if (model != null && model.result != null && model.result.ComponentList != null)
                    {
                        var dynamicComponentList = model.result.ComponentList.FindAll(n => n.id == 43001 || n.id == 10003);
                        foreach (var item in dynamicComponentList)
                        {
                            if (item.enable)
                            {
                                // Dictionary.Add throws if the list repeats an id; the catch below
                                // then returns only the entries added before the duplicate.
                                ret.Add(item.id, item.name);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return ret;
        }
    }

}
