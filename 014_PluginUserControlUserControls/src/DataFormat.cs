using IPluginProtocol;
using ProtocolStruct;
using System;
using System.Collections.Generic;
using System.Text;

namespace PluginUserControl.UserControls
{
    /// <summary>
    /// 数据预览: fills a data template with a sample fusion result through the plug-ins' own
    /// FusionDataFormat, so the preview shows what an output plug-in would send.
    /// </summary>
    public class DataFormat
    {
        private FusionDataFormat _fusionDataFormat = new FusionDataFormat();
        private FusionResult _sample = CreateSample();

        private int _splitType = (int)CodeSplitType.Middle;
        private string _frontDelimiter = "";
        private string _backDelimiter = "";
        private string _middleDelimiter = "";
        private string _customNoread = "";
        private string _codeTemplate = "";
        private string _code = "";

        /// <summary>
        /// 条码分隔参数
        /// </summary>
        public void SetCodeParas(int splitType, string front, string back, string middle, string customNoread)
        {
            _splitType = splitType;
            _frontDelimiter = front ?? "";
            _backDelimiter = back ?? "";
            _middleDelimiter = middle ?? "";
            _customNoread = customNoread ?? "";
        }

        /// <summary>
        /// Joins the sample codes as the output plug-ins do: split type 0 joins them with the middle
        /// delimiter, any other wraps each in the front and back delimiters. A numbered code past
        /// the sample's two ({code3}) shows the no-read text.
        /// </summary>
        public void FormatToList()
        {
            _code = _splitType == (int)CodeSplitType.Middle
                ? _sample.CodeInfo.GetAllCodeString("", "", _fusionDataFormat.FormatBinary(_middleDelimiter))
                : _sample.CodeInfo.GetAllCodeString(_fusionDataFormat.FormatBinary(_frontDelimiter), _fusionDataFormat.FormatBinary(_backDelimiter), "");
        }

        /// <summary>
        /// 条码模板
        /// </summary>
        public void SetCodeTemplate(string codeTemplate)
        {
            _codeTemplate = codeTemplate ?? "";
        }

        /// <summary>
        /// The template filled with the sample values; {0xHH} escapes written in it stay as written.
        /// </summary>
        public string FormatData(string template)
        {
            return _fusionDataFormat.FormatData(_sample, _code, template ?? "", _middleDelimiter, _codeTemplate, _customNoread);
        }

        /// <summary>
        /// The bytes the text is sent as ({0xHH} as that byte), in hex, e.g. "AB{0x0D}" gives "41 42 0D".
        /// </summary>
        public string String2Binary(string data)
        {
            byte[] bytes = _fusionDataFormat.FormatBinary2Byte(data);
            StringBuilder builder = new StringBuilder();
            foreach (byte b in bytes)
            {
                if (builder.Length > 0)
                {
                    builder.Append(' ');
                }
                builder.Append(b.ToString("X2"));
            }
            return builder.ToString();
        }

        /// <summary>
        /// 示例融合结果: two read codes, a weight and a volume.
        /// </summary>
        private static FusionResult CreateSample()
        {
            FusionResult sample = new FusionResult();
            sample.FusionResultIndex = "00000000-0000-0000-0000-000000000001";
            sample.CodeInfo.CodeResults = new List<CodeResultsList>
            {
                new CodeResultsList
                {
                    CodeResult = new List<CodeResult>
                    {
                        new CodeResult { CodeValue = "6901234567892", CodeStatus = "OK" },
                        new CodeResult { CodeValue = "SF1234567890", CodeStatus = "OK" }
                    }
                }
            };
            sample.WeightInfo.WeightValue = 1.25f;
            sample.VolumeInfo.Length = 300;
            sample.VolumeInfo.Width = 200;
            sample.VolumeInfo.Height = 100;
            sample.VolumeInfo.VolumeValue = 6000000;
            return sample;
        }
    }
}
