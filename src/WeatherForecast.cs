/*
 * Plain data record for one forecast day.
 */
using System;

namespace PDFScannerCore
{
    public class WeatherForecast
    {
        public DateTime Date { get; set; }

        public int TemperatureC { get; set; }

        /// <summary>
        /// Truncates: 20 gives 32 + (int)35.99 = 67.
        /// </summary>
        public int TemperatureF => 32 + (int)(TemperatureC / 0.5556);

        public string Summary { get; set; }
    }
}
