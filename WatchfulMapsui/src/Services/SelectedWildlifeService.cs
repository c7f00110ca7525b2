/*
 * Holds the id of the selected wildlife entry. A feature matches only when it wraps a Wildlife
 * entity with that id, and a null id selects nothing.
 */
using Mapsui;
using WatchfulMapsui.Features;
using WatchfulModels.Wildlife;

namespace WatchfulMapsui.Services;
public class SelectedWildlifeService
{
  public int? Id { get; set; } = null;

  public bool IsSelected(IFeature feature)
  {
    if (Id == null)
      return false;
    if (feature is WildlifeFeature wf)
      if (wf.Entity is Wildlife v)
        if (v.Id == Id)
          return true;

    return false;
  }
}
