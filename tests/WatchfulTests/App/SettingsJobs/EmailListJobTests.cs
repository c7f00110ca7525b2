/*
 * Adds, edits and removes an e-mail recipient through the list page's view model. Each step is
 * checked against the local e-mail address repository and against the messages the commands
 * return.
 */
using WatchfulAppMaui.ViewModels;
using WatchfulAppMaui.Views;
using WatchfulLocalSqliteDatabase.Repositories;

namespace WatchfulTests.App.SettingsJobs;

[Collection(nameof(AppCollection))]
public class EmailListJobTests(RunningApp app)
{
    [Fact]
    public async Task RecipientsAreAddedMovedToTheSecondaryListAndRemovedAndABadAddressIsRefused()
    {
        app.OnMainThread(() => app.Get<EmailListPage>());
        var page = app.Get<EmailListViewModel>();
        var addresses = app.Get<LocalEmailAddressRepository>();
        const string office = "office@windfarm.example";

        // An address without an @ is refused, and nothing is stored under it.
        app.Set(() => page.Address = "office.windfarm.example");
        Assert.Equal(new[] { "Error: Email format is incorrect." }, await app.Tap(() => page.AddCommand.Execute(null)));
        Assert.Null(addresses.Get("office.windfarm.example"));

        app.Set(() => (page.Address, page.Description) = (office, "Site office"));
        Assert.Equal(new[] { "Success: Added email address." }, await app.Tap(() => page.AddCommand.Execute(null)));
        Assert.Contains(addresses.GetMainList(), a => a.Address == office);
        // A successful add clears the address and resets the form to the main list only.
        Assert.Equal(("", true, false), (page.Address, page.MainEmailList, page.SecondaryEmailList));

        // Adding an address that already exists updates it rather than adding a second one, here
        // moving it from the main list to the secondary list alone.
        app.Set(() => (page.Address, page.MainEmailList, page.SecondaryEmailList) = (office, false, true));
        Assert.Equal(new[] { "Success: Updated email address." }, await app.Tap(() => page.AddCommand.Execute(null)));
        Assert.DoesNotContain(addresses.GetMainList(), a => a.Address == office);
        Assert.Single(addresses.GetSecondaryList(), a => a.Address == office);

        await app.Tap(() => page.RemoveCommand.Execute(page.EmailAddressCollection.Single(a => a.Address == office)));
        Assert.Null(addresses.Get(office));
        Assert.DoesNotContain(page.EmailAddressCollection, a => a.Address == office);
    }
}
