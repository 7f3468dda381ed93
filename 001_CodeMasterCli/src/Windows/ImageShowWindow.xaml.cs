/*
 * Holds flags for whether to show the code, weight and volume, along with the packet data.
 */
using System;
using System.Windows;
using CodeMasterCli.Model.DataBase;

namespace CodeMasterCli.Windows
{
    public class CImageShow
    {
        // 显示内容
        public Boolean bShowCode = false;
        public Boolean bShowWeight = false;
        public Boolean bShowVolume = false;

        public PacketData cPackageData = new PacketData();
    }
  
}
