/*
 * Specializes the axis-group presenter for sequence channels that can be interacted with and
 * transformed. It holds group-wide settings (absolute position, current interaction and
 * transformation) and pushes them to each ChannelPresenter_Sequence, both when a setting changes
 * and when a channel is added. It derives two aggregate flags from its channels: CanTransform, set
 * when any channel can transform, and IsModifying, set when any channel is modifying or can
 * transform. These flags are recomputed when channels are added or removed or report changes.
 * Lock-position, shape-added and undo-start events from channels are re-raised from here.
 * Single-axis markers outside the group have their header type restricted while marker headers are
 * hidden.
 */
using System;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using Chart = TwinCAT.Scope2.Charting.ChartingBase.Chart;

namespace TwinCAT.Measurement.Scope.Control.Presenter;

internal class AxisGroupPresenter_YIFusion : AxisGroupPresenter_C
{
    private long _positionAbsolute;

    private Interactions _interaction;
    private Transformations _transformation;
    private bool _canTransform;
    private bool _isModifying;

    public AxisGroupPresenter_YIFusion(AxisGroup axisGroup, Chart chart, long displayWidth, long Resolution,
        bool TimeAxisVisible, long positionAbsolute,
        int idx) : base(axisGroup, chart, displayWidth, Resolution, TimeAxisVisible, idx)
    {
        // Assigned through the property so any sequence channel presenters already present receive
        // the value; 0 pushes nothing because the field starts at 0.
        PositionAbsolute = positionAbsolute;
        CanAddComment = false;
    }

    /// <summary>
    /// Raised after a new sequence channel presenter is wired up and the aggregate flags are
    /// recomputed.
    /// </summary>
    internal event EventHandler<ChannelPresenter_Sequence> ChannelAdded;

    /// <summary>
    /// Re-raised with the originating channel presenter as sender, not this group.
    /// </summary>
    public event EventHandler<ModifyBoundsEventArgs> FindLockPositions;

    internal event EventHandler ChannelShapeAdded;

    internal event EventHandler<Interactions> StartModifyUndoCommand;

    public long PositionAbsolute
    {
        get => _positionAbsolute;
        set
        {
            // The equality guard means the change hook and its channel push run only on a real
            // change.
            if (_positionAbsolute != value)
            {
                _positionAbsolute = value;
                OnPositionAbsoluteChanged();
            }
        }
    }

    protected internal virtual void OnPositionAbsoluteChanged()
    {
        foreach (var presenter in ChannelPresenters.OfType<ChannelPresenter_Sequence>())
            presenter.PositionAbsolute = PositionAbsolute;
    }

    public Interactions Interaction
    {
        get => _interaction;
        set
        {
            if (_interaction != value)
            {
                // The before-hook runs while the old value is still stored. Both hooks are empty
                // here and can be overridden.
                OnBeforeInteractionChanged();
                _interaction = value;
                OnInteractionChanged();
            }
        }
    }

    protected internal virtual void OnBeforeInteractionChanged()
    {
    }

    protected internal virtual void OnInteractionChanged()
    {
    }

    public Transformations Transformation
    {
        get => _transformation;
        set
        {
            if (_transformation != value)
            {
                OnBeforeTransformationChanged();
                _transformation = value;
                OnTransformationChanged();
            }
        }
    }

    /// <summary>
    /// Unlike the interaction hooks, these are private and empty, so a transformation change has no
    /// side effect beyond storing the value.
    /// </summary>
    private void OnBeforeTransformationChanged()
    {
    }

    private void OnTransformationChanged()
    {
    }

    public bool CanTransform
    {
        get => _canTransform;
        set
        {
            if (_canTransform != value)
            {
                _canTransform = value;
                OnCanTransformChanged();
            }
        }
    }

    public event EventHandler CanTransformChanged;

    protected internal virtual void OnCanTransformChanged()
    {
        CanTransformChanged?.Invoke(this, EventArgs.Empty);
    }

    public bool IsModifying
    {
        get => _isModifying;
        set
        {
            if (_isModifying != value)
            {
                _isModifying = value;
                OnIsModifyingChanged();
            }
        }
    }

    public event EventHandler IsModifyingChanged;

    protected internal virtual void OnIsModifyingChanged()
    {
        IsModifyingChanged?.Invoke(this, EventArgs.Empty);
    }

    private void UpdateCanTransform()
    {
        // With no sequence channels, this yields false.
        CanTransform = ChannelPresenters.OfType<ChannelPresenter_Sequence>().Any(x => x.CanTransform);
    }

    private void UpdateIsModifying()
    {
        // IsModifying also counts channels that can transform, so it is true whenever CanTransform
        // is.
        IsModifying = ChannelPresenters.OfType<ChannelPresenter_Sequence>().Any(x => x.Modifying || x.CanTransform);
    }

    protected override bool ShouldUpdateHeaderType(MarkerPresenter_SingleAxis markerPresenter)
    {
        // Header types are updated only for markers outside this group; a presenter without a
        // marker is skipped.
        return markerPresenter.Marker != null && !AxisGroup.Contains(markerPresenter.Marker, true);
    }

    public void SetInteraction(Interactions interaction)
    {
        // Channels receive the interaction before the group's own property and hooks change.
        // SetTransformation uses the reverse order.
        foreach (var presenter in ChannelPresenters.OfType<ChannelPresenter_Sequence>())
            presenter.Interaction = interaction;

        Interaction = interaction;
    }

    public void SetTransformation(Transformations transformation)
    {
        Transformation = transformation;
        foreach (var presenter in ChannelPresenters.OfType<ChannelPresenter_Sequence>())
            presenter.Transformation = transformation;
    }

    protected override ChannelPresenter CreateChannelPresenter(Channel channel, long displayWidth, long resolution)
    {
        // New channel presenters start at the group's current absolute position.
        return new ChannelPresenter_Sequence(channel, displayWidth, resolution, PositionAbsolute);
    }

    protected override void AddShape(ScopeShape shape)
    {
        base.AddShape(shape);
        if (Chart != null)
        {
            var graph = Graph<double, double>.GetUnconnectedInstance();
            Chart.InsertGraph(graph, Chart.XAxes.First(), Chart.YAxes.First());

            ShapePresenter completion;
            // Interaction shapes get the interaction-aware presenter; all other shapes get a plain
            // ShapePresenter.
            if (shape is InteractionShape)
                completion = new InteractionShapePresenter(graph, shape);
            else
                completion = new ShapePresenter(graph, shape);
            ShapePresenters.Add(completion);
        }
    }

    protected override ChannelPresenter AddChannel(Channel channel)
    {
        // If the base returns another presenter type, the cast yields null, nothing is wired and
        // null is returned.
        var presenter = base.AddChannel(channel) as ChannelPresenter_Sequence;

        if (presenter is not null)
        {
            // The new channel adopts the group's current interaction and transformation before its
            // events are hooked.
            presenter.Interaction = Interaction;
            presenter.Transformation = Transformation;
            presenter.CanTransformChanged += ChannelPresenter_CanTransformChanged;
            presenter.ModifyingChanged += ChannelPresenter_ModifyingChanged;
            presenter.FindLockPositions += ChannelPresenter_FindLockPositions;
            presenter.ShapeAdded += ChannelPresenter_ShapeAdded;
            presenter.StartModifyUndoCommand += ChannelPresenter_StartModifyUndoCommand;

            // A new channel may raise either aggregate flag, so both are recomputed.
            UpdateCanTransform();
            UpdateIsModifying();

            ChannelAdded?.Invoke(this, presenter);
        }

        return presenter;
    }

    protected override void RemoveChannel(Channel channel)
    {
        // Handlers are detached before the base removes the channel. The flags are recomputed
        // afterwards so the removed channel no longer counts.
        var presenter = ChannelPresenters.OfType<ChannelPresenter_Sequence>().FirstOrDefault(x => x.Channel == channel);
        if (presenter != null)
        {
            presenter.CanTransformChanged -= ChannelPresenter_CanTransformChanged;
            presenter.ModifyingChanged -= ChannelPresenter_ModifyingChanged;
            presenter.FindLockPositions -= ChannelPresenter_FindLockPositions;
            presenter.ShapeAdded -= ChannelPresenter_ShapeAdded;
            presenter.StartModifyUndoCommand -= ChannelPresenter_StartModifyUndoCommand;
        }

        base.RemoveChannel(channel);

        UpdateCanTransform();
        UpdateIsModifying();
    }

    internal override void AddMarkerPresenter(MarkerPresenter presenter_SingleAxis)
    {
        base.AddMarkerPresenter(presenter_SingleAxis);

        // Visibility is refreshed once on add; later header changes are checked through
        // HeaderTypeValidating.
        if (presenter_SingleAxis is MarkerPresenter_SingleAxis sa)
        {
            RefreshMarkerVisibility(sa);
            sa.HeaderTypeValidating += Presenter_SingleAxis_HeaderTypeValidating;
        }
    }

    internal override void RemoveMarkerPresenter(MarkerPresenter presenter_SingleAxis)
    {
        if (presenter_SingleAxis is MarkerPresenter_SingleAxis sa)
            sa.HeaderTypeValidating -= Presenter_SingleAxis_HeaderTypeValidating;

        base.RemoveMarkerPresenter(presenter_SingleAxis);
    }

    private void ChannelPresenter_CanTransformChanged(object sender, EventArgs e)
    {
        UpdateCanTransform();
        UpdateIsModifying();
    }

    private void ChannelPresenter_ModifyingChanged(object sender, EventArgs e)
    {
        UpdateIsModifying();
    }

    private void ChannelPresenter_FindLockPositions(object sender, ModifyBoundsEventArgs e)
    {
        FindLockPositions?.Invoke(sender, e);
    }

    private void ChannelPresenter_ShapeAdded(object sender, EventArgs e)
    {
        ChannelShapeAdded?.Invoke(sender, e);
    }

    private void ChannelPresenter_StartModifyUndoCommand(object sender, Interactions e)
    {
        StartModifyUndoCommand?.Invoke(sender, e);
    }

    private void Presenter_SingleAxis_HeaderTypeValidating(object sender, ValidatingEventArgs e)
    {
        if (sender is MarkerPresenter_SingleAxis presenter)
            if (!AxisGroup.Contains(presenter.Marker, true))
                e.Cancel = !MarkerHeaderVisible && (HeaderType)e.Value != HeaderType.None;
    }
}
