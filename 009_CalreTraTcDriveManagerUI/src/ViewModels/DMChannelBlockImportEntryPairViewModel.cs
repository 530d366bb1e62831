/*
 * Pairs one inverter channel configuration block from a target and a source, and expands it into
 * child import pairs for the motor, feedbacks, brake, load and, unless imptCompMD is set, the
 * controller. FillImportEntryPairs first derives three flags from the source motor's database
 * data: whether its DC-link voltage is too low, which feedback is fixed to it, and whether the
 * brake is fixed to it. The set methods then use these flags to lock prompts.
 * ConfigEntryPair_PropertyChanged passes the motor's choice on to linked pairs and raises
 * ContentChanged. OnPropertyChanged enables the children again when this block is switched on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DMChannelBlockImportEntryPairViewModel : DMConfigImportEntryPairViewModel<DMInverterChannelTypeBlock>
    {

        /// <summary>
        /// The fields must be assigned before FillImportEntryPairs runs, because the set methods
        /// read onlyShowChange, imptCompMD and maxAllowedDcVoltage. nBlock only feeds Name and
        /// BlockNr, for example "Configuration set 3" for 3.
        /// </summary>
        public DMChannelBlockImportEntryPairViewModel(DMInverterChannelTypeBlock targetChnBlock,
            DMInverterChannelTypeBlock sourceChnBlock, int nBlock, MDDouble maxAllowedDcVoltage, bool onlyShowChange,bool isImportAllowed,bool imptCompMD)
            : base(isImportAllowed)
        {
            Name = string.Format("Configuration set {0}", nBlock);
            TargetEntry = targetChnBlock;
            SourceEntry = sourceChnBlock;
            BlockNr = nBlock;
            this.maxAllowedDcVoltage = maxAllowedDcVoltage;
            this.onlyShowChange = onlyShowChange;
            this.imptCompMD = imptCompMD;
            FillImportEntryPairs();
        }


        public int BlockNr { get; private set; }

        /// <summary>
        /// Compares whole blocks through Equals and does not set TargetValue or SourceValue. The
        /// constructor does not call it, and with both entries null the prompt is left unchanged.
        /// </summary>
        public override void RefreshView()
        {
            if (SourceEntry != null && TargetEntry == null) ImportPrompt = ImportPrompt.Add;
            else if (SourceEntry == null && TargetEntry != null) ImportPrompt = ImportPrompt.DeleteTarget;
            else if (SourceEntry != null && TargetEntry != null)
            {
                if (SourceEntry.Equals(TargetEntry)) ImportPrompt = ImportPrompt.NoChange;
                else ImportPrompt = ImportPrompt.Overwrite;
            }
        }

        private MDDouble maxAllowedDcVoltage;
        private bool onlyShowChange;
        private bool imptCompMD;
        /// <summary>
        /// The source commutation feedback whose order code equals the source motor's
        /// MotorfeedbackType. It stays null when no feedback matches or the motor names none.
        /// </summary>
        private DMFeedbackType sourceFixFeedback;
        /// <summary>
        /// Null when no brake binding was checked. True when the brake's MountedMotorOrderCode
        /// equals the motor's order code, ignoring case.
        /// </summary>
        private bool? isSourceMotorBrakeFixed;
        /// <summary>
        /// Null when the source motor has no synchronous database or no MaxDcLinkVoltage. The set
        /// methods then treat it like false.
        /// </summary>
        private bool? isSourceMotorMaxDcLinkVoltageTooLow;
        private void FillImportEntryPairs()
        {
            if (TargetEntry != null || SourceEntry != null)
            {
                var targetMotor = TargetEntry != null ? TargetEntry.Motor : null;
                var sourceMotor = SourceEntry != null ? SourceEntry.Motor : null;

                var targetFeedbacks = TargetEntry != null ? TargetEntry.Feedback : null;
                var sourceFeedbacks = SourceEntry != null ? SourceEntry.Feedback : null;

                var targetBrake = TargetEntry != null ? TargetEntry.Brake : null;
                var sourceBrake = SourceEntry != null ? SourceEntry.Brake : null;

                var targetLoad = TargetEntry != null ? TargetEntry.Load : null;
                var sourceLoad = SourceEntry != null ? SourceEntry.Load : null;

                if (sourceMotor != null && sourceMotor.SynchronAcMotorDatabase != null)
                {
                    if (sourceMotor.SynchronAcMotorDatabase.MaxDcLinkVoltage != null)
                    {
                        // True when the motor's maximum is below the allowed value, for example
                        // 560 V against 600 V; equal values give false. maxAllowedDcVoltage is
                        // read here, so it must be set whenever the source motor has a
                        // MaxDcLinkVoltage.
                        isSourceMotorMaxDcLinkVoltageTooLow = sourceMotor.SynchronAcMotorDatabase.MaxDcLinkVoltage.ValueInSI < maxAllowedDcVoltage.ValueInSI;
                    }
                    if (sourceFeedbacks != null && !string.IsNullOrEmpty(sourceMotor.DatabaseType.MotorfeedbackType))
                    {
                        // Compares order codes with ==, which is case-sensitive, unlike the
                        // case-insensitive comparisons used for the brake.
                        sourceFixFeedback = sourceFeedbacks.FirstOrDefault(f =>
                        {
                            return f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation &&
                                   f.DatabaseType != null &&
                                   f.DatabaseType.OrderCode == sourceMotor.DatabaseType.MotorfeedbackType;
                        });
                    }

                    // The binding is checked on the source side only when the source has both a
                    // brake and a motor brake type; otherwise the target's brake and motor are
                    // checked.
                    if (sourceBrake != null && !string.IsNullOrEmpty(sourceMotor.DatabaseType.MotorbrakeType))
                    {
                        isSourceMotorBrakeFixed = string.Compare(sourceBrake.DatabaseType?.MountedMotorOrderCode, sourceMotor.DatabaseType.OrderCode, true) == 0;
                    }

                    else if (targetBrake != null && targetMotor != null && targetMotor.DatabaseType != null && !string.IsNullOrEmpty(targetMotor.DatabaseType.MotorbrakeType))
                    {
                        // This fallback still writes isSourceMotorBrakeFixed, so the flag can
                        // describe the target's brake.
                        isSourceMotorBrakeFixed = string.Compare(targetBrake.DatabaseType?.MountedMotorOrderCode, targetMotor.DatabaseType.OrderCode, true) == 0;
                    }

                }



                // These calls run after the flags above are derived, because each set method reads
                // them to lock or switch off child prompts.
                setMotorConfigEntryPair(targetMotor, sourceMotor, isSourceMotorMaxDcLinkVoltageTooLow);
                setFeedbackConfigEntryPairList(targetFeedbacks, sourceFeedbacks, isSourceMotorMaxDcLinkVoltageTooLow);
                setBrakeConfigEntryPair(targetBrake, sourceBrake, isSourceMotorMaxDcLinkVoltageTooLow);
                setLoadConfigEntryPair(targetLoad, sourceLoad);
                // With imptCompMD set, no controller pair is built and controllerConfigEntryPair
                // stays null.
                if (!imptCompMD)
                {
                    var targetController = TargetEntry != null ? TargetEntry.Controller : null;
                    var sourceController = SourceEntry != null ? SourceEntry.Controller : null;
                    setControllerConfigEntryPair(targetController, sourceController);
                }
            }
        }

        private MotorImportEntryPairViewModel motorConfigEntryPair;
        public MotorImportEntryPairViewModel MotorConfigEntryPair => motorConfigEntryPair;
        private void setMotorConfigEntryPair(DMMotorType targetMotor, DMMotorType sourceMotor, bool? isSourceMotorMaxDcLinkVoltageTooLow)
        {
            if (targetMotor != null || sourceMotor != null)
            {
                motorConfigEntryPair = new MotorImportEntryPairViewModel(IsImportAllowed)
                {
                    Name = Strings.Motor,
                    TargetEntry = targetMotor,
                    SourceEntry = sourceMotor
                };
                motorConfigEntryPair.RefreshView();
                // IsPromptActiveAvailable is read only after RefreshView has set the prompt. A
                // motor whose voltage is too low is switched off and locked, with an explanation
                // text.
                if(motorConfigEntryPair.IsPromptActiveAvailable && isSourceMotorMaxDcLinkVoltageTooLow.HasValue && isSourceMotorMaxDcLinkVoltageTooLow.Value)
                {
                    motorConfigEntryPair.IsPromptActive = false;
                    motorConfigEntryPair.IsPromptEnabled = false;
                    motorConfigEntryPair.PromptInfo = "The max allowed dc-link voltage is too low.";
                }
                // With onlyShowChange, a pair with no available prompt is kept in the field but is
                // neither listed nor subscribed, so its changes raise no ContentChanged.
                if (!onlyShowChange || (onlyShowChange && motorConfigEntryPair.IsPromptActiveAvailable))
                {
                    ImportEntryPairItems.Add(motorConfigEntryPair);
                    motorConfigEntryPair.PropertyChanged += ConfigEntryPair_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Reacts only to IsPromptActive and picks the branch by which child sent it. Motor and
        /// brake are matched by reference, the other children by type.
        /// </summary>
        void ConfigEntryPair_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender==motorConfigEntryPair)
            {
                if (e.PropertyName == "IsPromptActive")
                {
                    // The pair holding the motor's fixed feedback follows the motor's choice, so a
                    // motor and its fixed feedback are imported or skipped together.
                    if (feedbacksConfigEntryPairlist != null && sourceFixFeedback != null)
                    {
                        var fbPair = feedbacksConfigEntryPairlist.FirstOrDefault(f => f.SourceEntry == sourceFixFeedback);
                        if (fbPair != null) fbPair.IsPromptActive = motorConfigEntryPair.IsPromptActive;
                    }
                    // Any non-null brake flag, false included, makes the brake follow the motor
                    // here.
                    if (brakeConfigEntryPair != null && isSourceMotorBrakeFixed != null)
                    {
                        //Bekämpft die syc Probleme: Wird nach einem Motorwechsel wieder auf active gestetzt.
                        //Gibt ein Sync Problem bei einem Fixen Motor mit 63820
                        brakeConfigEntryPair.IsPromptActive = motorConfigEntryPair.IsPromptActive;
                    }
                    // When the two loads differ in IsMotorRotary, the load prompt is set and
                    // enabled from the motor's choice, so switching the motor off also locks the
                    // load off.
                    if (loadConfigEntryPair != null && loadConfigEntryPair.TargetEntry != null && loadConfigEntryPair.SourceEntry != null)
                    {
                        if (loadConfigEntryPair.TargetEntry.IsMotorRotary != loadConfigEntryPair.SourceEntry.IsMotorRotary)
                        {
                            loadConfigEntryPair.IsPromptActive = motorConfigEntryPair.IsPromptActive;
                            loadConfigEntryPair.IsPromptEnabled = motorConfigEntryPair.IsPromptActive;
                        }
                    }
                    // Raised once, after all linked pairs have been updated.
                    NotifyContentChanged();
                    
                }
            }
            else if (sender is FeedbackImportEntryPairViewModel)
            {
                // When a fixed feedback exists, no feedback pair raises ContentChanged here; the
                // motor branch raises it after syncing.
                if (e.PropertyName == "IsPromptActive")
                {

                    //Works together woth feetback is Source Motor is Fix
                    if (sourceFixFeedback == null)
                    {
                        NotifyContentChanged();
                    }
                }

            }
            else if (sender == brakeConfigEntryPair)
            {
                // The brake raises ContentChanged only when its binding flag is null.
                if (e.PropertyName == "IsPromptActive")
                {

                    //Works together only with Brake teyper is not Fix
                    if (isSourceMotorBrakeFixed == null)
                    {
                        NotifyContentChanged();
                    }
                }
                    
            }
            else if (sender is ControlFilterImportEntryPairViewModel)
            {
                if (e.PropertyName == "IsPromptActive")
                {
                    NotifyContentChanged();
                }
            }
            else if (sender is LoadImportEntryPairViewModel)
            {
                if (e.PropertyName == "IsPromptActive")
                {
                    NotifyContentChanged();
                }
            }
            else if (sender is DMConfigImportEntryPairViewModel<ParameterDefinition>)
            {
                //Is linked to controller config parameter
                if (e.PropertyName == "IsPromptActive")
                {
                    // These parameter pairs reach this handler through the child items subscribed
                    // in setLoadConfigEntryPair and setControllerConfigEntryPair.
                    NotifyContentChanged();
                }
            }
        }

        /// <summary>
        /// The base notification runs first. Switching this block on sets each child's enabled
        /// state again; switching it off changes nothing here.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "IsPromptActive")
            {
                if (IsPromptActive)
                {
                    if (motorConfigEntryPair != null && motorConfigEntryPair.IsPromptActiveAvailable)
                    {
                        if (isSourceMotorMaxDcLinkVoltageTooLow.HasValue && isSourceMotorMaxDcLinkVoltageTooLow.Value)
                        {
                            // A voltage that is too low keeps the motor switched off and locked
                            // even when the block is switched on.
                            motorConfigEntryPair.IsPromptActive = false;
                            motorConfigEntryPair.IsPromptEnabled = false;
                        }
                        else
                        {
                            motorConfigEntryPair.IsPromptEnabled = true;
                        }
                    }
                    if (feedbacksConfigEntryPairlist != null)
                    {
                        foreach (var fb in feedbacksConfigEntryPairlist)
                        {
                            if (fb.IsPromptActiveAvailable)
                            {
                                // Every feedback except the fixed one is enabled; the fixed one
                                // stays tied to the motor.
                                fb.IsPromptEnabled = sourceFixFeedback == null || fb.SourceEntry != sourceFixFeedback;
                            }
                        }
                    }
                    if (brakeConfigEntryPair != null && brakeConfigEntryPair.IsPromptActiveAvailable)
                    {
                        // The brake is enabled unless its flag is true, that is, unless it is
                        // fixed to the motor.
                        brakeConfigEntryPair.IsPromptEnabled = isSourceMotorBrakeFixed == null || !isSourceMotorBrakeFixed.Value;
                    }
                    if (loadConfigEntryPair != null && loadConfigEntryPair.IsPromptActiveAvailable)
                    {
                        loadConfigEntryPair.IsPromptEnabled = true;
                    }
                    if (controllerConfigEntryPair != null && controllerConfigEntryPair.IsPromptActiveAvailable)
                    {
                        controllerConfigEntryPair.IsPromptEnabled = true;
                    }

                }
            }
        }


        private List<FeedbackImportEntryPairViewModel> feedbacksConfigEntryPairlist = null;
        public List<FeedbackImportEntryPairViewModel> FeedbacksConfigEntryPairlist => feedbacksConfigEntryPairlist;
        /// <summary>
        /// Pairs are matched by FeedbackUse. Each source feedback with a database type takes the
        /// first target feedback of the same use. Target feedbacks whose use no pair has claimed
        /// get a pair with no source.
        /// </summary>
        private void setFeedbackConfigEntryPairList(List<DMFeedbackType> targetFeedbacks, List<DMFeedbackType> sourceFeedbacks, bool? isSourceMotorMaxDcLinkVoltageTooLow)
        {
            if (targetFeedbacks != null || sourceFeedbacks != null)
            {
                feedbacksConfigEntryPairlist = new List<FeedbackImportEntryPairViewModel>();
                if (sourceFeedbacks != null)
                {
                    foreach (var sourceFeedback in sourceFeedbacks)
                    {
                        if (sourceFeedback.DatabaseType != null)
                        {
                            // Two source feedbacks with the same use both pick the same target
                            // feedback.
                            var targetFeedback = targetFeedbacks != null ? targetFeedbacks.FirstOrDefault(f => f.FeedbackUse == sourceFeedback.FeedbackUse) : null;

                            var pair = new FeedbackImportEntryPairViewModel(IsImportAllowed)
                            {
                                Name = "Feedback (" + sourceFeedback.FeedbackUse + ")",
                                TargetEntry = targetFeedback,
                                SourceEntry = sourceFeedback
                            };
                            pair.RefreshView();
                            // The fixed feedback is locked, and with a voltage that is too low it
                            // is also switched off, the same as the motor pair.
                            if (pair.IsPromptActiveAvailable && sourceFeedback == sourceFixFeedback)
                            {
                                pair.IsPromptEnabled = false;
                                if (isSourceMotorMaxDcLinkVoltageTooLow.HasValue && isSourceMotorMaxDcLinkVoltageTooLow.Value)
                                {
                                    pair.IsPromptActive = false;
                                }
                            }

                            feedbacksConfigEntryPairlist.Add(pair);
                        }
                    }
                }
                if (targetFeedbacks != null)
                {
                    foreach (var targetFeedback in targetFeedbacks)
                    {
                        // A target is skipped when a pair already holds a target of the same use.
                        // A target use that no source shares gets its own pair, which RefreshView
                        // marks as DeleteTarget.
                        if (targetFeedback.DatabaseType != null && feedbacksConfigEntryPairlist.FirstOrDefault(f => f.TargetEntry != null && f.TargetEntry.FeedbackUse == targetFeedback.FeedbackUse) == null)
                        {
                            var pair = new FeedbackImportEntryPairViewModel(IsImportAllowed)
                            {
                                Name = "Feedback (" + targetFeedback.FeedbackUse + ")",
                                TargetEntry = targetFeedback
                            };
                            pair.RefreshView();
                            feedbacksConfigEntryPairlist.Add(pair);
                        }
                    }
                }

                // The visibility filter runs after the whole list is built. The field therefore
                // also keeps hidden pairs, and OnPropertyChanged still updates them.
                foreach (var item in feedbacksConfigEntryPairlist)
                {
                    if (!onlyShowChange || (onlyShowChange && item.IsPromptActiveAvailable))
                    {
                        ImportEntryPairItems.Add(item);
                        item.PropertyChanged += ConfigEntryPair_PropertyChanged;
                    }
                }
            }
        }

        private BrakeImportEntryPairViewModel brakeConfigEntryPair;
        public BrakeImportEntryPairViewModel BrakeConfigEntryPair => brakeConfigEntryPair;
        private void setBrakeConfigEntryPair(DMBrakeType targetBrake, DMBrakeType sourceBrake, bool? isSourceMotorMaxDcLinkVoltageTooLow)
        {
            if (targetBrake != null || sourceBrake != null)
            {
                brakeConfigEntryPair = new BrakeImportEntryPairViewModel(IsImportAllowed)
                {
                    Name = Strings.Brake,
                    TargetEntry = targetBrake,
                    SourceEntry = sourceBrake
                };
                brakeConfigEntryPair.RefreshView();
                // Same rule as the fixed feedback: a brake bound to the motor is locked, and with
                // a voltage that is too low it is also switched off.
                if (isSourceMotorBrakeFixed.HasValue && isSourceMotorBrakeFixed.Value)
                {
                    brakeConfigEntryPair.IsPromptEnabled = false;
                    if (isSourceMotorMaxDcLinkVoltageTooLow.HasValue && isSourceMotorMaxDcLinkVoltageTooLow.Value)
                    {
                        brakeConfigEntryPair.IsPromptActive = false;
                    }
                }
                if (!onlyShowChange || (onlyShowChange && brakeConfigEntryPair.IsPromptActiveAvailable))
                {
                    brakeConfigEntryPair.PropertyChanged += ConfigEntryPair_PropertyChanged;
                    ImportEntryPairItems.Add(brakeConfigEntryPair);
                }
 
            }
        }


        private LoadImportEntryPairViewModel loadConfigEntryPair;
        public LoadImportEntryPairViewModel LoadConfigEntryPair => loadConfigEntryPair;
        private void setLoadConfigEntryPair(InverterChannelTypeBlockLoad targetLoad, InverterChannelTypeBlockLoad sourceLoad)
        {
            if (targetLoad != null || sourceLoad != null)
            {
                loadConfigEntryPair = new LoadImportEntryPairViewModel(IsImportAllowed,onlyShowChange)
                {
                    Name = Strings.Load,
                    TargetEntry = targetLoad,
                    SourceEntry = sourceLoad,
                    IsExpanded = true
                };
                loadConfigEntryPair.RefreshView();

                // Child items are subscribed whether or not the load pair itself is listed, so
                // changes inside a hidden load still raise ContentChanged.
                if (loadConfigEntryPair.ImportEntryPairItems != null)
                {
                    foreach (var item in loadConfigEntryPair.ImportEntryPairItems)
                    {
                        item.PropertyChanged += ConfigEntryPair_PropertyChanged;
                    }
                }
                if (!onlyShowChange || (onlyShowChange && loadConfigEntryPair.IsPromptActiveAvailable))
                {
                    loadConfigEntryPair.PropertyChanged += ConfigEntryPair_PropertyChanged;
                    ImportEntryPairItems.Add(loadConfigEntryPair);
                }
            }
        }

        private ControllerImportEntryPairViewModel controllerConfigEntryPair;
        public ControllerImportEntryPairViewModel ControllerConfigEntryPair => controllerConfigEntryPair;
        private void setControllerConfigEntryPair(ControllerType targetController, ControllerType sourceController)
        {
            // A controller counts only if it is non-null and not IsEmpty.
            if ((targetController != null && !targetController.IsEmpty()) || (sourceController != null && !sourceController.IsEmpty()))
            {
                controllerConfigEntryPair = new ControllerImportEntryPairViewModel(IsImportAllowed,onlyShowChange)
                {
                    Name = Strings.Controller,
                    TargetEntry = targetController,
                    SourceEntry = sourceController
                };
                controllerConfigEntryPair.RefreshView();

                if (controllerConfigEntryPair.ImportEntryPairItems != null)
                {
                    foreach (var item in controllerConfigEntryPair.ImportEntryPairItems)
                    {
                        item.PropertyChanged += ConfigEntryPair_PropertyChanged;
                    }
                }
                // The controller pair itself is never subscribed; only its child items above are.
                // Its own prompt changes therefore do not reach the handler.
                if (!onlyShowChange || (onlyShowChange && controllerConfigEntryPair.IsPromptActiveAvailable))
                {
                    ImportEntryPairItems.Add(controllerConfigEntryPair);
                }
            }
        }

        /// <summary>
        /// Checks only that the motor and the brake are present on both sides or absent on both. It
        /// never compares their contents and ignores feedback, load and controller. Both
        /// SourceEntry and TargetEntry must be non-null.
        /// </summary>
        public bool IsSameConfig()
        {
            if (SourceEntry.Motor == null && TargetEntry.Motor != null)
            {
                return false;
            }
            else if (SourceEntry.Motor != null && TargetEntry.Motor == null)
            {
                return false;
            }
            else if (SourceEntry.Brake == null && TargetEntry.Brake != null)
            {
                return false;
            }
            else if (SourceEntry.Brake != null && TargetEntry.Brake == null)
            {
                return false;
            }
            return true;
        }

        public event EventHandler ContentChanged;
        /// <summary>
        /// Raised with this block as sender, whenever a child's IsPromptActive change is passed on
        /// by the handler.
        /// </summary>
        internal void NotifyContentChanged()
        {
            if (ContentChanged != null) ContentChanged(this, EventArgs.Empty);
        }
    }
}
