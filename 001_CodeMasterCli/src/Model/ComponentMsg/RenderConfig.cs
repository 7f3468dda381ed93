/*
 * Preview handle shapes: ImageRenderConfig wraps a pair of 32-bit handles, and
 * EnlargeImageRenderConfig wraps a 64-bit zoom handle with a new-window flag. Both wrappers create
 * their inner object up front.
 */
using System;

namespace CodeMasterCli.Model.ComponentMsg
{
    public class RenderConfig
    {
        public Int32 rawHandle;            //视频预览句柄
        public Int32 cutHandle;            //识别图预览句柄
    }

    public class ImageRenderConfig
    {
        public   RenderConfig RenderConfig = new RenderConfig();
    }

    /// <summary>
    /// 放大预览
    /// </summary>
    public class ZoomRenderConfig
    {
        public long  zoomHandle;            //放大预览句柄
        public bool  isNewWindow;
    }

    public class EnlargeImageRenderConfig
    {
        public  ZoomRenderConfig ZoomRenderConfig = new ZoomRenderConfig();
    }
}
