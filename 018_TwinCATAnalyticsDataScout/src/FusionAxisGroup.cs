/*
 * Holds fusion channels under a chart and refuses any other kind of channel, because AddMember
 * throws for them. ChannelToSequence and the copy path turn a plain scope channel into a fusion
 * channel: an interpreter over a new acquisition sequence that refers to the original channel's
 * acquisition and takes the time range visible in its chart. The NewCustomChannel command builds
 * an empty fusion channel whose acquisition comes from handlers of the CreateAcquisition event.
 * Drop checks accept channels made only of sequences, and some channels in the no-history states.
 */
namespace TwinCAT.Analytics.DataScout
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Model;

    /// <summary>
    /// A axisgroup holding <see cref="FusionChannel"/>.
    /// </summary>
    public class FusionAxisGroup : AxisGroup
    {
        /// <summary>
        /// Event to create a custom acquisition
        /// </summary>
        public event EventHandler<CreateAcquisitionEventArgs> CreateAcquisition;

        /// <summary>
        /// Creates a new custom channel.
        /// </summary>
        private void _AddCustomChannel()
        {
            // The new channel gets an interpreter first and is then added to this group, so it
            // arrives complete.
            var fus = new FusionChannel();
            var interpret = new AcquisitionInterpreter();
            interpret.Acquisition = NewCustomAcquisition();
            fus.AddMember(interpret);
            AddMember(fus);
        }

        /// <summary>
        /// Creates a new custom acquisition.
        /// </summary>
        /// <returns></returns>
        private Acquisition NewCustomAcquisition()
        {
            var newEntryArgs = new CreateAcquisitionEventArgs();
            // Every subscriber gets the same args object, so the last one to set
            // CreatedAcquisition wins; with no subscriber the result is the args' default value.
            CreateAcquisition?.Invoke(this, newEntryArgs);
            return newEntryArgs.CreatedAcquisition;
        }

        /// <summary>
        /// Initialize a new instance of <see cref="FusionAxisGroup"/>
        /// </summary>
        internal FusionAxisGroup(Channel channel) : this()
        {
            // Goes through the AddMember override, so passing a non-fusion channel throws
            // WrongChildTypeException.
            AddMember(channel);
        }

        /// <summary>
        /// Initialize a new instance of <see cref="FusionAxisGroup"/>
        /// </summary>
        public FusionAxisGroup()
        {
        }

        /// <summary>
        /// Cloning constructor
        /// </summary>
        /// <param name="org"></param>
        public FusionAxisGroup(FusionAxisGroup org) 
            : base(org)
        {
        }

        /// <summary>
        /// Converts a normal channel to an iac channel
        /// </summary>
        /// <param name="original"></param>
        /// <param name="originalParent"></param>
        /// <returns></returns>
        public FusionChannel ChannelToSequence(Channel original, Chart originalParent)
        {
            // The copy plots the sequence's values on the Y axis.
            var res = new FusionChannel();
            var seq = new AcquisitionSequence();
            var acq = new AcquisitionInterpreter(seq);
            acq.Usage = DataUsage.Y;
            res.AddMember(acq);
            // Dynamic styles are copied as recursive clones into a style container on the new
            // channel, which is added first if the channel has none.
            if (original.DynamicStyles != null)
            {
                if (res.DynamicStyles == null)
                    res.AddMember(new DynamicStyleContainer());
                foreach (var style in original.DynamicStyles.SubMember.OfType<DynamicStyle>())
                {
                    res.DynamicStyles.AddMember(style.CloneRecursive());
                }
            }

            // The channel joins this group before the sequence is filled in.
            AddMember(res);
            // The sequence refers to the original channel's first acquisition, or to none if it
            // has no acquisitions. It then loads only the window visible in the source chart, e.g.
            // a position of 10 and a display width of 5 gives the range 10 to 15.
            seq.Reference = original.ContainedAcquisitions.FirstOrDefault();
            seq.AddFromTimeRange(originalParent.PositionAbsolute, originalParent.PositionAbsolute + originalParent.DisplayWidth);
            return res;
        }

        /// <inheritdoc/>
        protected override void CreateIcon()
        {
            // A disabled group always shows the disabled icon; the invisible icon appears only for
            // an enabled group that has at least one axis with its style set to invisible.
            var hasInvis = SubMember.OfType<Axis>().Any(x => x.Style?.Visible == false);
            if (!this.Enabled)
            {
                Icon = TwinCAT.Measurement.Scope.API.Properties.Resource.Y_Axis_Disabled;
                return;
            }

            if (hasInvis)
            {
                Icon = TwinCAT.Measurement.Scope.API.Properties.Resource.Y_Axis_Invisible;
                return;
            }

            Icon = TwinCAT.Measurement.Scope.API.Properties.Resource.Y_Axis;
        }

        /// <inheritdoc/>
        public override Channel CreateConfiguratedChannel()
        {
            FusionChannel chan = new FusionChannel();
            chan.AddMember(new AcquisitionInterpreter());
            return chan;
        }

        /// <inheritdoc/>
        protected override List<Channel> CreateChannels(List<Acquisition> acqs)
        {
            var f = new List<Channel>();
            // Only Sequence acquisitions become channels; e.g. two sequences and one other
            // acquisition give two channels.
            f.AddRange(acqs.OfType<Sequence>().Select(x => new FusionChannel(x)));
            return f;
        }

        /// <inheritdoc/>
        protected override List<Channel> CreateChannels(List<AcquisitionInterpreter> inter)
        {
            var f = new List<Channel>();
            // Each channel wraps a recursive clone of its interpreter, not the interpreter object
            // that was passed in.
            f.AddRange(inter.Select(x => new FusionChannel((AcquisitionInterpreter)x.CloneRecursive())));
            return f;
        }

        /// <inheritdoc/>
        public override void AddMember(MeasurementMemberBase add)
        {
            if (add is Channel && !(add is FusionChannel))
                throw new WrongChildTypeException(this, add);
            base.AddMember(add);
        }

        /// <inheritdoc/>
        public override MenuCommand[] GetCommands()
        {
            // Adds the custom channel command to the base class's commands.
            var list = new List<MenuCommand>(base.GetCommands());
            return list.Concat(new[]
            {
                new MenuCommand("NewCustomChannel", _=> _AddCustomChannel())
            }).ToArray();
        }

        /// <inheritdoc/>
        protected override InteractionType _PrepaireInteraction(object Element, uint KeyState)
        {
            if (Element is string str)
            {
                if (InteractionHelper.GetStringType(str, out var member) == StringType.MemberBaseXML && member is Acquisition)
                    return InteractionType.Nothing;
            }
            else if (Element is Channel channel)
            {
                // A channel made only of sequences, which includes one with no acquisitions at
                // all, is moved, or copied within this project when Ctrl is not held.
                if (channel.ContainedAcquisitions.All(x => x is Sequence))
                {
                    if (channel.Namespace != Namespace || InteractionHelper.CtrlPressed(KeyState))
                        return InteractionType.Drag_And_Move;
                    if (channel.Namespace == Namespace)
                        return InteractionType.DragCopy_And_Move;
                }
                
                // Other channels are accepted only in the runtime or view no-history states, and
                // only if none of their acquisitions is an array unless oversampling is forced for
                // it.
                if (channel.ProjectState == (int)UndoRedoStackEntryType.Runtime_NoHistory ||
                    channel.ProjectState == (int)UndoRedoStackEntryType.View_NoHistory)
                {
                    if (channel.ContainedAcquisitions.All(x => !x.IsArray || x.ForceOversampling))
                        return InteractionType.Drag_And_Move;
                }

                return InteractionType.Nothing;
            }

            return base._PrepaireInteraction(Element, KeyState);
        }

        /// <inheritdoc/>
        protected override void _Copy(List<object> Elements, bool UseOneParent, int SortPriority)
        {
            var done = false;
            foreach (var item in Elements)
            {
                // Plain channels are converted only when their chart can be found; if at least one
                // was converted, the base copy is skipped for the whole list.
                if(item is Channel chan && !(chan is FusionChannel))
                {
                    var chart = InteractionHelper.GetChart(chan);
                    if (chart != null)
                    {
                        ChannelToSequence(chan, chart);
                        done = true;
                    }
                }
            }

            if (done)
                return;
          
            base._Copy(Elements, UseOneParent, SortPriority);
        }


    }
}
