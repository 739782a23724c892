/*
 * Holds the state behind a sensor settings screen and turns a picked preset into settings on the
 * sensor. Setting EditedDeviceDisplay derives EditedSensor from the tag's device. RefreshUi must
 * then run to re-announce the computed Sensor* flags and load the override list that matches the
 * firmware. Most option lists are built fresh on each read as label–value pairs for the view's
 * choice boxes. Choosing a new ProposedTemplate writes a detection mode and a light-level flag
 * straight into profile 0 of the edited sensor. The four command properties only store and
 * announce what is assigned to them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Input;
using SimpleWizard.Applications.Common;
using SimpleWizard.Applications.Common.Device;
using SimpleWizard.Applications.Views;

namespace SimpleWizard.Applications.ViewModels
{
		using Logic;
		using Lorsalix.App;
		using Lorsalix.App.IO.Common;


		/// <summary>
		/// Edits one sensor's settings. The device type is read as a number: 253 means a PE-only
		/// sensor and 183 a multi-sensor.
		/// </summary>
		[Export]
		public class SensorConfigurationViewModel : NavigableViewModel<ISensorConfigurationView>
		{
				#region Fields
				#region View Fields
				/// <summary>
				/// Backing field for the display tag; its setter also drives EditedSensor, so the
				/// two stay in step only when changes go through the property.
				/// </summary>
				private IDeviceDisplayTag _EditedDeviceDisplay;
				/// <summary>
				/// Read directly by the Sensor* flags and by ApplyTemplate, bypassing the property;
				/// ApplyTemplate needs it non-null with at least one profile.
				/// </summary>
				private ICyvetiaSensor _EditedSensor;

				/// <summary>
				/// Starts at the enum's default value, so assigning that same value first does not
				/// call ApplyTemplate.
				/// </summary>
				private SensorConfiguration _ProposedTemplate;

				/// <summary>
				/// The command fields are backing stores only; nothing in this class creates or
				/// runs these commands.
				/// </summary>
				private ICommand _ReadCommand;
				private ICommand _ReadLuxCommand;
				private ICommand _ResetCommand;
				private ICommand _updateCommand;
				/// <summary>
				/// The V2 list holds the V1 entries plus the "Warn to Scene" values 24 to 27;
				/// RefreshUi picks one by firmware.
				/// </summary>
				private readonly IList<KeyValuePair<string, int>> _sensorOverrideOptionsV1;
				private readonly IList<KeyValuePair<string, int>> _sensorOverrideOptionsV2;
				/// <summary>
				/// Points at one of the two readonly lists, not a copy, so the view binds the
				/// shared instance.
				/// </summary>
				private IList<KeyValuePair<string, int>> _sensorOverrideOptions;
				#endregion
				#endregion

				#region Construction
				/// <summary>
				/// MEF builds this export and supplies the imported view, which is handed to the
				/// base class.
				/// </summary>
				[ImportingConstructor]
				public SensorConfigurationViewModel(ISensorConfigurationView view) : base(view)
				{
						// Order in each list is the order shown to the user; the int is the value
						// the selection yields.
						_sensorOverrideOptionsV2 = new List<KeyValuePair<string, int>>
				                           	{
				                           			new KeyValuePair<string, int>("No Action, do not turn off", 7),
				                           			new KeyValuePair<string, int>("Minimum, 1 min, Off", 16),
				                           			new KeyValuePair<string, int>("Minimum, 2 min, Off", 17),
				                           			new KeyValuePair<string, int>("Minimum, 5 min, Off", 18),
				                           			new KeyValuePair<string, int>("Minimum, 10 min, Off", 19),
				                           			new KeyValuePair<string, int>("Warn to Scene, 1 min, Off", 24),
				                           			new KeyValuePair<string, int>("Warn to Scene, 2 min, Off", 25),
				                           			new KeyValuePair<string, int>("Warn to Scene, 5 min, Off", 26),
				                           			new KeyValuePair<string, int>("Warn to Scene, 10 min, Off", 27),
				                           	};
						// Same first five entries and order as the V2 list, so a value chosen
						// under V1 is still found after a switch to V2.
						_sensorOverrideOptionsV1 = new List<KeyValuePair<string, int>>
				                           	{
				                           			new KeyValuePair<string, int>("No Action, do not turn off", 7),
				                           			new KeyValuePair<string, int>("Minimum, 1 min, Off", 16),
				                           			new KeyValuePair<string, int>("Minimum, 2 min, Off", 17),
				                           			new KeyValuePair<string, int>("Minimum, 5 min, Off", 18),
				                           			new KeyValuePair<string, int>("Minimum, 10 min, Off", 19),
				                           	};
				}
				#endregion

				#region Properties
				#region View Properties
				public IDeviceDisplayTag EditedDeviceDisplay
				{
						get { return _EditedDeviceDisplay; }
						set
						{
								if (_EditedDeviceDisplay != value)
								{
										_EditedDeviceDisplay = value;
										// Raised before EditedSensor is updated, so a handler for
										// this change still sees the previous sensor.
										RaisePropertyChanged(() => EditedDeviceDisplay);


										// Throws if a null display is set. A device that is not an
										// ICyvetiaSensor leaves EditedSensor null, and the Sensor*
										// flags then return false.
										EditedSensor = _EditedDeviceDisplay.Device as ICyvetiaSensor;
								}
						}
				}

				

				/// <summary>
				/// True for both sensor types that have a light-level input, 253 and 183.
				/// </summary>
				public bool SensorSupportPe
				{
						get
						{
								// A null sensor falls through to false, so the view can bind these
								// flags before any device is set.
								if (_EditedSensor != null)
								{
										// Type 253 gives true and type 183 gives true; any other
										// type, for example 100, gives false.
										if (_EditedSensor.DeviceType == 253 || _EditedSensor.DeviceType == 183)
										{
												return true;
										}
								}

								return false;
						}
				}


				public bool SensorIsPeOnly
				{
						get
						{
								// Unlike SensorSupportPe, this is true for 253 alone, so a 183
								// multi-sensor reads false here.
								if (_EditedSensor != null && _EditedSensor.DeviceType == 253)
								{
										return true;
								}

								return false;
						}
				}

				public bool SensorIsMultiSensor
				{
						get
						{
								// Together with SensorIsPeOnly, at most one of the two can be true
								// for a given sensor.
								if (_EditedSensor != null && _EditedSensor.DeviceType == 183)
								{
										return true;
								}

								return false;
						}
				}
				/// <summary>
				/// Call after EditedSensor changes; the Sensor* flags are computed, so nothing else
				/// tells the view they changed.
				/// </summary>
				public void RefreshUi()
				{
					
					// These three getters hold no state of their own, so only these explicit
					// notifications make bound views re-read them.
					RaisePropertyChanged(()=> SensorSupportPe);
					RaisePropertyChanged(()=> SensorIsPeOnly);
					RaisePropertyChanged(()=> SensorIsMultiSensor);

					// The override choices depend on firmware, so the list is swapped rather than
					// filtered; it stays null until this runs.
					SensorOverrideOptions = SimpleDeviceManager.FirmwareV20(EditedSensor) ? _sensorOverrideOptionsV2 : _sensorOverrideOptionsV1;

					// Raised again even though the EditedSensor setter may already have announced
					// it, so bindings through the sensor re-read their values after the option
					// list swap.
					RaisePropertyChanged(() => EditedSensor);

				}

				public ICyvetiaSensor EditedSensor
				{
						get { return _EditedSensor; }
						set
						{
								// Compares references, so assigning the same sensor object again
								// raises nothing.
								if (_EditedSensor != value)
								{
										_EditedSensor = value;
										RaisePropertyChanged(()=> EditedSensor);
								}
						}
				}

				/// <summary>
				/// Each getter builds a new list on every read, so a binding sees a fresh instance
				/// every time.
				/// </summary>
				public IList<KeyValuePair<string, SensorConfiguration>> TemplateOptions
				{
						get
						{
								// Each label names one case that ApplyTemplate handles, so a
								// selection here always maps to a profile change.
								return new List<KeyValuePair<string, SensorConfiguration>>
								{
										new KeyValuePair<string, SensorConfiguration>("Presence detection no PE", SensorConfiguration.PresenceDetectionOnly),
										new KeyValuePair<string, SensorConfiguration>("Presence detection with PE", SensorConfiguration.PresenceDetectionWithPE),
										new KeyValuePair<string, SensorConfiguration>("Absence detection no PE", SensorConfiguration.AbsenceDetectionOnly),
										new KeyValuePair<string, SensorConfiguration>("Absence detection with PE", SensorConfiguration.AbsenceDetectionWithPE),
										new KeyValuePair<string, SensorConfiguration>("PE only with no PIR", SensorConfiguration.PEOnly),
								};
						}
				}

				public IList<KeyValuePair<string, SensorMode>> SensorModeOptions
				{
						get
						{
								// The same three modes that ApplyTemplate writes: presence uses
								// Full, absence uses Semi, and PE only uses Off.
								return new List<KeyValuePair<string, SensorMode>>
								{
										new KeyValuePair<string, SensorMode>("Full (Presence)", SensorMode.Full),
										new KeyValuePair<string, SensorMode>("Semi (Absence)", SensorMode.Semi),
										new KeyValuePair<string, SensorMode>("Sensor Disabled", SensorMode.Off),
								};
						}
				}

				public IList<KeyValuePair<string, int>> OverridePeriodOptions
				{
						get
						{
								// Values are whole minutes, taken from the label; for example, "15
								// min" gives 15.
								return new List<KeyValuePair<string, int>>
								{
										new KeyValuePair<string, int>("1 min", 1),
										new KeyValuePair<string, int>("5 min", 5),
										new KeyValuePair<string, int>("10 min", 10),
										new KeyValuePair<string, int>("15 min", 15),
										new KeyValuePair<string, int>("20 min", 20),
										new KeyValuePair<string, int>("30 min", 30),
										new KeyValuePair<string, int>("60 min", 60),
								};
						}
				}

				public IList<KeyValuePair<string, int>> SensorOverrideOptions
				{
						get { return _sensorOverrideOptions; }
						// No equality check, so every assignment raises a notification, even with
						// the same list.
						protected set
						{
								// Raised after the field is stored, so a handler reading
								// SensorOverrideOptions sees the new list.
								_sensorOverrideOptions = value;
								RaisePropertyChanged(()=> SensorOverrideOptions);
						}
				}
				

				/// <summary>
				/// Values go to the device unchanged; the display text is the only meaning given to
				/// them.
				/// </summary>
				public IList<KeyValuePair<string, int>> OffReceivedActionOptions
				{
						get
						{
								// The values skip 2 and jump from 6 to 12, so they cannot be
								// treated as an index into this list.
								return new List<KeyValuePair<string, int>>
				                       	{
				                       			//off-received-action				                       	
				                       			new KeyValuePair<string, int>("Turn off sensor",  1),
				                       			new KeyValuePair<string, int>("Sensor ready immediately",  3),
				                       			new KeyValuePair<string, int>("Sensor ready after 20 sec",  4),
				                       			new KeyValuePair<string, int>("Sensor ready after 40 sec",  5),
				                       			new KeyValuePair<string, int>("Sensor ready after 1 min", 6),
				                       			new KeyValuePair<string, int>("Sensor ready after 3 mins",  12),
				                       	};
						}
				}

				public IList<KeyValuePair<string, int>> OnReceivedActionOptions
				{
						get
						{
								// Only 1 and 3 appear; ConvertOnReceivedActionValue folds a read
								// value of 5 into 1 so it matches an entry here.
								return new List<KeyValuePair<string, int>>
				                       	{
				                       			// on-received-action
				                       			new KeyValuePair<string, int>("Sensor enabled", 1),
				                       			new KeyValuePair<string, int>("No action", 3),


				                       	};
						}
				}


				public IList<KeyValuePair<string, int>> SensitivityOptions
				{
						get
						{
								// Fifteen levels, 1 to 15; the labels are padded to two digits so
								// they line up, and the value is the plain number.
								return new List<KeyValuePair<string, int>>
				                       	{
				                       			//sensitivity
				                       			new KeyValuePair<string, int>("01", 1),
				                       			new KeyValuePair<string, int>("02", 2),
				                       			new KeyValuePair<string, int>("03", 3),
				                       			new KeyValuePair<string, int>("04", 4),
				                       			new KeyValuePair<string, int>("05", 5),
				                       			new KeyValuePair<string, int>("06", 6),
				                       			new KeyValuePair<string, int>("07", 7),
				                       			new KeyValuePair<string, int>("08", 8),
				                       			new KeyValuePair<string, int>("09", 9),
				                       			new KeyValuePair<string, int>("10", 10),
				                       			new KeyValuePair<string, int>("11", 11),
				                       			new KeyValuePair<string, int>("12", 12),
				                       			new KeyValuePair<string, int>("13", 13),
				                       			new KeyValuePair<string, int>("14", 14),
				                       			new KeyValuePair<string, int>("15", 15),
				                       	};
						}
				}

				public IList<KeyValuePair<string, bool>> PEEnabledOptions
				{
						get
						{
								// Maps the lux-enabled flag to a label; ApplyTemplate sets the
								// same flag on profile 0.
								return new List<KeyValuePair<string, bool>>
				                       	{
				                       			new KeyValuePair<string, bool>("Disabled", false), 
				                       			new KeyValuePair<string, bool>("Enabled", true)
				                       	};
						}
				}

				/// <summary>
				/// PE only is 1 and PE with PIR is 0, the reverse of listing order.
				/// </summary>
				public IList<KeyValuePair<string, int>> LuxPirModeOptions
				{
						get
						{
								return new List<KeyValuePair<string, int>>
				                       	{
				                       			new KeyValuePair<string, int>("PE Only", 1), 
																		new KeyValuePair<string, int>("PE and PIR", 0)
				                       	};
						}
				}
	

				public SensorConfiguration ProposedTemplate
				{
						get { return _ProposedTemplate; }
						set
						{
								// Compares enum values, so picking a different template applies it
								// at once, overwriting any manual edits to profile 0.
								if (_ProposedTemplate != value)
								{
										_ProposedTemplate = value;
										RaisePropertyChanged(() => ProposedTemplate);
										// The template is applied only when the value changes;
										// picking the same template again does not reapply it.
										ApplyTemplate();
								}
						}
				}
				#endregion

				#region Commands
				public ICommand ReadCommand
				{
						// Each command property raises a change only when a different instance is
						// assigned, so the view re-binds only on a real change.
						get { return _ReadCommand; }
						set
						{
								if (_ReadCommand != value)
								{
										_ReadCommand = value;
										RaisePropertyChanged(() => ReadCommand);
								}
						}
				}

				public ICommand ReadLuxCommand
				{
						get { return _ReadLuxCommand; }
						set
						{
								if (_ReadLuxCommand != value)
								{
										_ReadLuxCommand = value;
										RaisePropertyChanged(() => ReadLuxCommand);
								}
						}
				}

				public ICommand ResetCommand
				{
						get { return _ResetCommand; }
						set
						{
								if (_ResetCommand != value)
								{
										_ResetCommand = value;
										RaisePropertyChanged(() => ResetCommand);
								}
						}
				}

				public ICommand UpdateCommand
				{
						get { return _updateCommand; }
						set
						{
								if (_updateCommand != value)
								{
										_updateCommand = value;
										RaisePropertyChanged(() => UpdateCommand);
								}
						}
				}

				#endregion
				#endregion
				/// <summary>
				/// This override adds no commands; the four command properties get values only
				/// through their public setters.
				/// </summary>
				protected override void WireCommands()
				{
				}

				#region View Handlers

				/// <summary>
				/// Only profile 0 is changed. Throws if no sensor is being edited or the sensor has
				/// no profiles.
				/// </summary>
				protected void ApplyTemplate()
				{
						// A template value outside these five cases leaves profile 0 unchanged.
						switch (_ProposedTemplate)
						{
								case SensorConfiguration.PresenceDetectionOnly:
										// Each case sets two properties and nothing else, so other
										// profile settings and any profiles past 0 keep their
										// values.
										_EditedSensor.Profiles[0].DetectionMode = SensorMode.Full;
										_EditedSensor.Profiles[0].IsLuxEnabled = false;
										break;
								case SensorConfiguration.PresenceDetectionWithPE:
										_EditedSensor.Profiles[0].DetectionMode = SensorMode.Full;
										_EditedSensor.Profiles[0].IsLuxEnabled = true;
										break;
								case SensorConfiguration.AbsenceDetectionOnly:
										_EditedSensor.Profiles[0].DetectionMode = SensorMode.Semi;
										_EditedSensor.Profiles[0].IsLuxEnabled = false;
										break;
								case SensorConfiguration.AbsenceDetectionWithPE:
										_EditedSensor.Profiles[0].DetectionMode = SensorMode.Semi;
										_EditedSensor.Profiles[0].IsLuxEnabled = true;
										break;
								// PE only turns motion detection Off while keeping the light level
								// on, the one case with detection off.
								case SensorConfiguration.PEOnly:
										_EditedSensor.Profiles[0].DetectionMode = SensorMode.Off;
										_EditedSensor.Profiles[0].IsLuxEnabled = true;
										break;
						}
				}



				#endregion


				#region Static and Helpers
				/// <summary>
				/// Maps 5 to 1, so both show as "Sensor enabled"; 3 stays 3 and any other value
				/// passes through as is.
				/// </summary>
				public static int ConvertOnReceivedActionValue(int value)
				{
						// Traced examples: 1 gives 1, 5 gives 1, 3 gives 3, and 2 gives 2 through
						// the default branch.
						switch (value)
						{
								case 1://sensor was off. enable	
								case 5:
										return 1;


								case 3://ignore
										return 3;

								// An unknown value is returned unchanged, so it will match no
								// entry in OnReceivedActionOptions.
								default:
										return value;
						}
				}

				#endregion
		}
}
