using System;

namespace PriteNexServerWPF.Model
{
    /// <summary>
    /// One plugin's outcome for one fusion result, as stored in Gateway.db.
    /// </summary>
    public class OutputFusionResultEntity
    {
        /// <summary>
        /// FusionResult.FusionResultIndex, the key the client matches upload states on
        /// </summary>
        public string GUID { get; set; }

        /// <summary>
        /// 插件模块名
        /// </summary>
        public string PluginName { get; set; }

        /// <summary>
        /// 融合结果JSON, sent again on re-upload
        /// </summary>
        public string FusionResult { get; set; }

        /// <summary>
        /// The plugin's own UploadState: 0 success, anything else failed (-1 also while an async
        /// output has not answered yet)
        /// </summary>
        public int UploadState { get; set; }

        /// <summary>
        /// 插件返回的消息
        /// </summary>
        public string Response { get; set; }

        /// <summary>
        /// 插件要求重传
        /// </summary>
        public bool ReUpload { get; set; }

        /// <summary>
        /// 重复输出次数
        /// </summary>
        public int ReUploadCount { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime UpdateTime { get; set; }
    }
}
