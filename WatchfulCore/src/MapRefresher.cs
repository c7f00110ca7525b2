/*
 * Holds a map control passed to Initialize and asks it for a discrete data refresh, doing nothing
 * until a control is set and its viewport has a size.
 */
using Mapsui.Extensions;
using Mapsui.UI;

namespace WatchfulCore
{
    public class MapRefresher
    {
        public IMapControl _mapControl;

        public void Initialize(IMapControl mapControl)
        {
            _mapControl = mapControl;
        }

        public void Refresh()
        {
            if (_mapControl == null)
            {
                return;
            }

            if (!_mapControl.Map.Navigator.Viewport.HasSize())
            {
                return;
            }

            _mapControl.RefreshData(Mapsui.ChangeType.Discrete);
        }
        

    }
}
