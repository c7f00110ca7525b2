using System.Collections;
using System.Runtime.CompilerServices;

namespace WatchfulAppMaui.CustomContentView;

public class InvalidOptionPicker<T> : Picker
{
    private bool changingInCode = false;
    private string invalidOptionMessage;
    public InvalidOptionPicker(string invalidOptionMessage = "Please select a Value")
    {
        this.invalidOptionMessage = invalidOptionMessage;

    }

    protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        if(propertyName != null)
        {
            // The placeholder is inserted at index 0 of the assigned list (or of a copy when that list cannot grow), so real items
            // shift up by one. The flag skips any ItemsSource change raised during that insert.
            if (propertyName == "ItemsSource" && !changingInCode && ItemsSource != null)
            {
                changingInCode = true;
                if (ItemsSource.IsFixedSize || ItemsSource.IsReadOnly)
                {
                    var list = new ArrayList(ItemsSource);
                    list.Insert(0, invalidOptionMessage);
                    ItemsSource = list;
                }
                else
                    ItemsSource.Insert(0, invalidOptionMessage);
                changingInCode = false;
            }
        }

        base.OnPropertyChanged(propertyName);
    }
}
