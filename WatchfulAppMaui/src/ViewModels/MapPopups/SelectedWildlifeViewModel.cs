/*
 * Backs the map popup that creates or edits a wildlife sighting: the map calls one of the
 * TrySetSelected overloads to load a new or existing Wildlife into selectedWildlife and copy its
 * values into validatable form fields. The user edits those fields, and changing the wildlife type
 * reloads the species list from that type's repository. Save validates the form, copies the fields
 * back onto selectedWildlife, confirms the distance to the target when it is large, and then
 * persists it. Delete and Edit work on the same selectedWildlife, so a TrySetSelected call must
 * come before any command.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using WatchfulAppMaui.Validations;
using WatchfulAppMaui.Validations.ValidationRules;
using WatchfulCore.EventHubs.AppEvents;
using WatchfulCore.Services;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulMapsui.Services;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;
using WatchfulModels.Utilities;
using WatchfulModels.Wildlife;
using WatchfulModels.Wildlife.Species;

namespace WatchfulAppMaui.ViewModels.MapPopups;

public partial class SelectedWildlifeViewModel : MapPopupViewModel
{
	private const string defaultHeaderTitle = "Logging new Wildlife";

	/// <summary>
	/// Distance threshold in the units returned by the Geographic.Distance call in Save; anything
	/// beyond it asks the user to confirm before saving.
	/// </summary>
	private const double maximumKmsOfTarget = 20;

	/// <summary>
	/// The entity being created or edited, shared by every command; it stays null until a
	/// TrySetSelected overload assigns it.
	/// </summary>
	private Wildlife selectedWildlife;

	private readonly IClientProjectService clientProjectService;
	private readonly LocalWildlifeRepository localWildlifeRepository;
	private readonly LocalDolphinSpeciesRepository localDolphinSpeciesRepository;
	private readonly LocalSealSpeciesRepository localSealSpeciesRepository;
	private readonly LocalTurtleSpeciesRepository localTurtleSpeciesRepository;
	private readonly LocalBirdSpeciesRepository localBirdSpeciesRepository;
	private readonly LocalWhaleSpeciesRepository localWhaleSpeciesRepository;
	private readonly ILogger<SelectedWildlifeViewModel> logger;
	private readonly MapEntityListViewModel mapEntitiesListViewModel;
	private readonly UserState userState;
	private readonly OwnVesselService ownVesselService;
	private readonly SelectedWildlifeService selectedWildlifeService;

	[ObservableProperty]
	private bool isDeleteButtonVisible;

	public ValidatableEnumPickerItem<WildlifeType> SelectedWildlifeType { get; set; } = new(WildlifeType.Dolphin);

	public ValidatableObject<string> Description { get; set; } = new();

	public ValidatableEnumPickerItem<WildlifeAction> SelectedWildlifeAction { get; set; } = new(WildlifeAction.WithinProximity);

	public ValidatableEnumPickerItem<CardinalDirection> SelectedDirectionOfTravel { get; set; } = new(CardinalDirection.N);
	public ValidatableObject<DateOnly> SelectedDate { get; set; } = new();

	public ValidatableObject<TimeOnly> SelectedTime { get; set; } = new();

	public ValidatableObject<string> Latitude { get; set; } = new();

	public ValidatableObject<string> Longitude { get; set; } = new();

	public ValidatableObject<string> OwnLatitude { get; set; } = new();

	public ValidatableObject<string> OwnLongitude { get; set; } = new();

	public ObservableCollection<string> SpeciesList { get; set; }

	public ValidatableObject<string> SelectedSpecies { get; set; } = new();

	public SelectedWildlifeViewModel(
		AppEventHub appEventHub,
		IClientProjectService clientProjectService,
		LocalWildlifeRepository localWildlifeRepository,
		LocalDolphinSpeciesRepository localDolphinSpeciesRepository,
		LocalSealSpeciesRepository localSealSpeciesRepository,
		LocalTurtleSpeciesRepository localTurtleSpeciesRepository,
		LocalBirdSpeciesRepository localBirdSpeciesRepository,
		LocalWhaleSpeciesRepository localWhaleSpeciesRepository,
		ILogger<SelectedWildlifeViewModel> logger,
		MapEntityListViewModel mapEntitiesListViewModel,
		UserState userState,
		OwnVesselService ownVesselService,
		SelectedWildlifeService selectedWildlifeService
	)
		: base(appEventHub, defaultHeaderTitle)
	{
		this.clientProjectService = clientProjectService;
		this.localWildlifeRepository = localWildlifeRepository;
		this.localDolphinSpeciesRepository = localDolphinSpeciesRepository;
		this.localSealSpeciesRepository = localSealSpeciesRepository;
		this.localTurtleSpeciesRepository = localTurtleSpeciesRepository;
		this.localBirdSpeciesRepository = localBirdSpeciesRepository;
		this.localWhaleSpeciesRepository = localWhaleSpeciesRepository;
		this.logger = logger;
		this.mapEntitiesListViewModel = mapEntitiesListViewModel;
		this.userState = userState;
		this.ownVesselService = ownVesselService;
		this.selectedWildlifeService = selectedWildlifeService;
		SpeciesList = new();
		// Keeps SpeciesList in step with the chosen wildlife type; only changes to BindableValue
		// count, so other property notifications from the picker are ignored.
		SelectedWildlifeType.PropertyChanged += (s, e) =>
		{
			if (e.PropertyName == nameof(ValidatableEnumPickerItem<WildlifeType>.BindableValue))
			{
				// Always clear the species list on selection change
				SpeciesList.Clear();
				// Only populate the species list if a valid selection was made
				if (!SelectedWildlifeType.IsInvalidOptionSelected)
				{
					LoadSpeciesList(SelectedWildlifeType.Value);
				}
			}
		};
		AddValidationRules();
	}

	/// <summary>
	/// Fills SpeciesList with the names from the repository matching the type and preselects the
	/// first name. First throws if the repository returns no species, and a type with no case here
	/// leaves the list empty.
	/// </summary>
	private void LoadSpeciesList(WildlifeType value)
	{
		switch (value)
		{
			case WildlifeType.Dolphin:
				List<DolphinSpecies> dolphinSpecies = localDolphinSpeciesRepository.GetEntityList();
				dolphinSpecies.ForEach(d => SpeciesList.Add(d.Name));
				SelectedSpecies.Value = dolphinSpecies.First().Name;
				break;
			case WildlifeType.Turtle:
				List<TurtleSpecies> turtleSpecies = localTurtleSpeciesRepository.GetEntityList();
				turtleSpecies.ForEach(d => SpeciesList.Add(d.Name));
				SelectedSpecies.Value = turtleSpecies.First().Name;
				break;
			case WildlifeType.Whale:
				List<WhaleSpecies> whaleSpecies = localWhaleSpeciesRepository.GetEntityList();
				whaleSpecies.ForEach(d => SpeciesList.Add(d.Name));
				SelectedSpecies.Value = whaleSpecies.First().Name;
				break;
			case WildlifeType.Seal:
				List<SealSpecies> sealSpecies = localSealSpeciesRepository.GetEntityList();
				sealSpecies.ForEach(d => SpeciesList.Add(d.Name));
				SelectedSpecies.Value = sealSpecies.First().Name;
				break;
			case WildlifeType.Bird:
				List<BirdSpecies> birdSpecies = localBirdSpeciesRepository.GetEntityList();
				birdSpecies.ForEach(d => SpeciesList.Add(d.Name));
				SelectedSpecies.Value = birdSpecies.First().Name;
				break;
		}
	}

	/// <summary>
	/// The three pickers only need a valid option. Description must be present and within
	/// minDescriptionChars and maxDescriptionChars. Latitude, longitude and species get no rules
	/// here.
	/// </summary>
	private void AddValidationRules()
	{
		SelectedWildlifeType.EnumPickerValidations.Add(new IsEnumPickerItemValidRule<WildlifeType>("This field is required"));
		SelectedWildlifeAction.EnumPickerValidations.Add(new IsEnumPickerItemValidRule<WildlifeAction>("This field is required"));
		SelectedDirectionOfTravel.EnumPickerValidations.Add(new IsEnumPickerItemValidRule<CardinalDirection>("This field is required"));
		Description.Validations.Add(new IsRequiredRule<string>());
		Description.Validations.Add(new IsMinimumLengthValidRule<string>() { MinimumLength = minDescriptionChars });
		Description.Validations.Add(new IsMaximumLengthValidRule<string>() { MaximumLength = maxDescriptionChars });
	}

	/// <summary>
	/// Every field's Validate is called before the results are combined, so all invalid fields show
	/// their messages at once; combining them inline with &amp;&amp; would stop at the first
	/// failure.
	/// </summary>
	private bool IsFormValid()
	{
		var isSelectedWildlifeTypeValid = SelectedWildlifeType.Validate();
		var isSelectedWildlifeActionValid = SelectedWildlifeAction.Validate();
		var isSelectedDirectionOfTravelValid = SelectedDirectionOfTravel.Validate();
		var isDescriptionValid = Description.Validate();
		var isSelectedDateValid = SelectedDate.Validate();
		var isSelectedTimeValid = SelectedTime.Validate();

		return isSelectedWildlifeTypeValid
			   && isSelectedWildlifeActionValid
			   && isSelectedDirectionOfTravelValid
			   && isDescriptionValid
			   && isSelectedDateValid
			   && isSelectedTimeValid;
	}

	[RelayCommand]
	public void Validate()
	{
		IsFormValid();
	}

	[RelayCommand]
	public async Task Save()
	{
		var message = "";
		if (!userState.IsLoggedIn)
		{
			message = "Please login first.";
			Application.Current?.MainPage?.DisplayAlert("Error", message, "Ok");
			logger.LogError(message);
			return;
		}

		var clientProject = this.clientProjectService.ClientProjectUser;

		int? clientId = clientProject?.ClientId;
		int? projectId = clientProject?.ProjectId;

		if (clientId is null || projectId is null)
		{
			message = "Please go to the Projects Page and select a Client and a Project.";
			logger.LogError(message);
			Application.Current?.MainPage?.DisplayAlert("Error", message, "Ok");
			return;
		}

		if (!IsFormValid())
		{
			Application.Current?.MainPage?.DisplayAlert("Error", "Unable to save. Please review the form.", "OK");
		}
		else
		{
			try
			{
				// Writes the form back into selectedWildlife before the distance check, because
				// the check reads the parsed coordinates from the entity. double.Parse throws on
				// non-numeric coordinate text, and the catch below then logs it and shows the
				// generic error.
				CopyBindablePropertiesValues((int)clientId, (int)projectId);

				double kms = Geographic.Distance(
						selectedWildlife.OwnLatitude,
						selectedWildlife.OwnLongitude,
						selectedWildlife.Latitude,
						selectedWildlife.Longitude,
						"K");

				// For example, a computed 25.3 against the limit of 20 shows the confirmation.
				// Choosing Cancel returns with the popup still open, but selectedWildlife already
				// holds the edited values.
				if (kms > maximumKmsOfTarget)
				{
					// This alert is awaited because its Yes or Cancel result decides whether
					// saving goes ahead.
					if (!await Application.Current!.MainPage!.DisplayAlert(
									"",
									$"Distance between Own Vessel and Target is more than {maximumKmsOfTarget}KM ({kms}KM).\n" +
									$"Are you sure you want to save?",
									"Yes", "Cancel"))
					{
						return;
					}
				}
				await Save(selectedWildlife);
			}
			catch (Exception ex)
			{
				logger.LogError(ex, ex.Message);
				Application.Current?.MainPage?.DisplayAlert("Error", "There was an error while trying to save the item. Please try again.", "OK");
			}
		}
	}

	/// <summary>
	/// Persists the entity, closes the popup and refreshes the map entity list so it shows the
	/// saved item. Any exception propagates to the catch in the public Save.
	/// </summary>
	private async Task Save(Wildlife wildlife)
	{
		await localWildlifeRepository.SaveAsync(wildlife);
		await ClosePopup();
		mapEntitiesListViewModel.RefreshCommand.Execute(null);
		Application.Current?.MainPage?.DisplayAlert("Success", "Wildlife saved.", "OK");
	}

	[RelayCommand]
	public async Task Delete()
	{
		var message = "";
		// Either a missing user or no selected entity ends here with the same login message.
		if (userState.User is null || selectedWildlife is null)
		{
			message = "You must be logged in to perform this action.";
			Application.Current?.MainPage?.DisplayAlert("Error", message, "OK");
			return;
		}
		// Deletion only happens after the user confirms with Yes.
		bool isDeleting = await Application.Current!.MainPage!.DisplayAlert("",
				   $"Are you sure you want to delete \"{this.selectedWildlife.MapListDescription}\"?",
				   "Yes", "Cancel");

		if (isDeleting)
		{
			try
			{
				await localWildlifeRepository.DeleteAsync(selectedWildlife);
				await ClosePopup();
				mapEntitiesListViewModel.RefreshCommand.Execute(null);
				Application.Current?.MainPage?.DisplayAlert("Success", "Wildlife deleted.", "OK");
			}
			catch (Exception ex)
			{
				logger.LogError(ex, ex.Message);
				Application.Current?.MainPage?.DisplayAlert("Error", "There was an error while trying to remove the item. Please try again.", "OK");
			}
		}
	}

	[RelayCommand]
	public async Task Edit()
	{
		// Posts a request on the event hub channel asking for the popup to open in EditWildlife
		// mode with the current entity.
		var entityToEdit = selectedWildlife;
		await eventHub.Events.Writer.WriteAsync(new MapPopupOpenWithEntityRequest(MapPopupMode.EditWildlife, entityToEdit));
	}

	[RelayCommand]
	public void SetOwnPosition()
	{
		// Fills only the own-position fields from the vessel's current coordinates; the target
		// position is left unchanged. The values are formatted with ToString and later read back
		// with double.Parse, both in the current culture.
		if (ownVesselService.OwnVessel is not null)
		{
			var ownVessel = ownVesselService.OwnVessel;
			OwnLatitude.Value = ownVessel.Latitude.ToString();
			OwnLongitude.Value = ownVessel.Longitude.ToString();
		}
		else
		{
			Application.Current?.MainPage?.DisplayAlert("Error", "Unable to find Own Vessel.", "Ok");
		}
	}

	#region BaseMapPopupPage Methods

	/// <summary>
	/// Prepares a new, unsaved sighting at the tapped coordinates. It needs an own vessel whose
	/// latitude and longitude are both non-zero, and otherwise throws InvalidOperationException.
	/// </summary>
	public override void TrySetSelected(double latitude, double longitude)
	{
		var ownVessel = ownVesselService.OwnVessel;
		if (ownVessel is not null && ownVessel.Latitude != 0 && ownVessel.Longitude != 0)
		{
			// A new sighting is not in the repository yet, so there is nothing to delete.
			IsDeleteButtonVisible = false;
			// The defaults here match the initial picker values. The species comes from the
			// dolphin repository because the type is Dolphin, and First throws if that list is
			// empty. ClientId and ProjectId stay 0 until Save fills them.
			var wildlife = new Wildlife()
			{
				Latitude = latitude,
				Longitude = longitude,
				DateTime = DateTime.UtcNow,

				WildlifeAction = WildlifeAction.WithinProximity,
				WildlifeType = WildlifeType.Dolphin,
				DirectionOfTravel = CardinalDirection.N,
				Species = localDolphinSpeciesRepository.GetEntityList().First().Name,
				LoggedByMmsi = ownVessel.MMSI,
				OwnLatitude = ownVessel.Latitude,
				OwnLongitude = ownVessel.Longitude
			};
			this.HeaderTitle = defaultHeaderTitle;
			this.selectedWildlife = wildlife;
			this.BindDefaultValues(wildlife);
		}
		else
		{
			throw new InvalidOperationException("Unable to find own vessel");
		}
	}

	/// <summary>
	/// Loads an existing entity for viewing or editing and uses its description as the header. The
	/// cast throws InvalidCastException if the entity is not a Wildlife.
	/// </summary>
	public override void TrySetSelected(IMapEntity entity)
	{
		HeaderTitle = entity.MapListDescription;
		IsDeleteButtonVisible = true;
		selectedWildlife = (Wildlife)entity;
		BindEntityValues((Wildlife)entity);
	}

	#endregion BaseMapPopupPage Methods

	#region Bindable Properties Methods

	private void BindEntityValues(Wildlife wildlife)
	{
		this.SelectedWildlifeAction.SetBindableValue(wildlife.WildlifeAction);
		// The type is set before the species. If this change reloads the species list, which
		// resets SelectedSpecies to the first name, the stored species assigned on the next line
		// then replaces it.
		this.SelectedWildlifeType.SetBindableValue(wildlife.WildlifeType);
		this.SelectedDirectionOfTravel.SetBindableValue(wildlife.DirectionOfTravel);
		this.SelectedSpecies.Value = wildlife.Species;
		this.Description.Value = wildlife.Description;
		// The stored DateTime is UTC and is shown in local time. For example, with a UTC+10 offset
		// a stored 02:00 appears as 12:00.
		this.SelectedDate.Value = DateOnly.FromDateTime(wildlife.DateTime.ToLocalTime());
		this.SelectedTime.Value = TimeOnly.FromDateTime(wildlife.DateTime.ToLocalTime());
		this.Latitude.Value = wildlife.Latitude.ToString();
		this.Longitude.Value = wildlife.Longitude.ToString();
		this.OwnLatitude.Value = wildlife.OwnLatitude.ToString();
		this.OwnLongitude.Value = wildlife.OwnLongitude.ToString();
	}

	/// <summary>
	/// Unlike BindEntityValues, the three pickers are reset with SetDefault instead of taken from
	/// the entity. The remaining fields still come from the new Wildlife built in TrySetSelected.
	/// </summary>
	private void BindDefaultValues(Wildlife wildlife)
	{
		this.SelectedWildlifeAction.SetDefault();
		this.SelectedWildlifeType.SetDefault();
		this.SelectedDirectionOfTravel.SetDefault();
		this.SelectedSpecies.Value = wildlife.Species;
		this.Description.Value = wildlife.Description;
		this.SelectedDate.Value = DateOnly.FromDateTime(wildlife.DateTime.ToLocalTime());
		this.SelectedTime.Value = TimeOnly.FromDateTime(wildlife.DateTime.ToLocalTime());
		this.Latitude.Value = wildlife.Latitude.ToString();
		this.Longitude.Value = wildlife.Longitude.ToString();
		this.OwnLatitude.Value = wildlife.OwnLatitude.ToString();
		this.OwnLongitude.Value = wildlife.OwnLongitude.ToString();
	}

	private void CopyBindablePropertiesValues(int clientId, int projectId)
	{
		this.selectedWildlife.WildlifeAction = SelectedWildlifeAction.Value;
		this.selectedWildlife.WildlifeType = SelectedWildlifeType.Value;
		this.selectedWildlife.DirectionOfTravel = SelectedDirectionOfTravel.Value;
		this.selectedWildlife.Species = SelectedSpecies.Value;
		this.selectedWildlife.Description = Description.Value;

		// Reverses the local display: the picked date and time are treated as local and converted
		// to UTC. For example, 12:00 picked at UTC+10 is stored as 02:00.
		this.selectedWildlife.DateTime = DateTime
			.SpecifyKind(SelectedDate.Value.ToDateTime(SelectedTime.Value), DateTimeKind.Local)
			.ToUniversalTime();

		this.selectedWildlife.Latitude = double.Parse(Latitude.Value);
		this.selectedWildlife.Longitude = double.Parse(Longitude.Value);
		this.selectedWildlife.OwnLatitude = double.Parse(OwnLatitude.Value);
		this.selectedWildlife.OwnLongitude = double.Parse(OwnLongitude.Value);

		// Only an entity that has not been assigned yet, with both ids at 0, receives the current
		// client and project; an existing sighting keeps its own ids when edited.
		if (selectedWildlife.ClientId == 0 && selectedWildlife.ProjectId == 0)
		{
			selectedWildlife.ClientId = clientId;
			selectedWildlife.ProjectId = projectId;
		}
	}

	#endregion Bindable Properties Methods
}
