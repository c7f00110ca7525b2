/*
 * Builds an image layer whose pictures come from a NOAA WMS map server. CreateLayer wraps the
 * provider that CreateWmsProvider sets up. The provider is created synchronously, so building the
 * layer waits for the server's capabilities response.
 */
using Mapsui.Layers;
using Mapsui.Providers.Wms;

namespace WatchfulMapsui.LayerBuilders
{
    public class NOAAwmsLayerBuilder
    {
        public static ILayer CreateLayer()
        {
            return new ImageLayer("NOAA Raster")
            {
                DataSource = CreateWmsProvider()
            };
        }

        private static WmsProvider CreateWmsProvider()
        {
            var url = "https://seamlessrnc.nauticalcharts.noaa.gov/arcgis/services/RNC/NOAA_RNC_Footprints/MapServer/WMSServer?request=GetCapabilities&service=WMS";

            // Blocks on the asynchronous capabilities request, because the output formats and
            // layer used below are read from that response.
            var wmsClient = WmsProvider.CreateAsync(url).Result;
            wmsClient.ContinueOnError = true;
            wmsClient.TimeOut = 20000;
            wmsClient.SetImageFormat(wmsClient.OutputFormats[3]); // Default "image/png" is not supported. This one is. https://github.com/Mapsui/Mapsui/issues/748
            wmsClient.AddLayer("0");
            wmsClient.CRS = "EPSG: 3857";

            return wmsClient;
        }
    }
}
