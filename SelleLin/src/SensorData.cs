using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;



namespace SelleLin
{
    /// <summary>
    /// Process-wide sensor data shared across forms. Nothing here locks it.
    /// </summary>
    public static class SensorData
    {
        /// <summary>
        /// Name of file with Cal Table
        /// </summary>
        static public string CalTableName { get; set; } //Name of calibration file

        /// <summary>
        /// List of points in CalTableName and path to it.
        /// </summary>
        public static List<clsUOM.DistUOM> CalTable { get; set; } = new List<clsUOM.DistUOM>();

        /// <summary>
        /// Line info from Cal containing CalTable data, Reg, PolyFar
        /// </summary>
        public static LineC Cal { get; set; } = new LineC();


        /// <summary>
        /// A LineC kept apart from the PolyFar coefficients that Cal holds.
        /// </summary>
        public static LineC PolyFar { get; set; } = new LineC();

        public static LineC ScanRan { get; set; } = new LineC(); //Random ADC values from sensor

        public static LineC ScanAdj { get; set; } = new LineC(); //Adjacent ADC values from sensor

        public static LineC ScanOut { get; set; } = new LineC(); //Distance values from sensor

        /// <summary>
        /// ClearData clears CalTableName, CalTable, Cal, PolyFar,
        /// ScanRan, ScanAdj and ScanOut.
        /// </summary>
        public static void ClearData()
        {
            CalTableName = "";
            CalTable.Clear();
            Cal.ClearLine();
            PolyFar.ClearLine();
            ScanRan.ClearLine();
            ScanAdj.ClearLine();
            ScanOut.ClearLine();
        }


    }//SensorData
}//namespace
