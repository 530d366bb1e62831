/*
 * Connects an interaction-shape model to a chart graph. It copies the model's Interaction value
 * onto the graph, converting between the model's InteractionTypes and the charting layer's
 * Interactions enums. It re-raises the graph's FindModifyStartIndex requests to this presenter's
 * own subscribers. Subscriptions to the model shape are swapped in BeforeModelShapeChanged and
 * OnModelShapeChanged, and subscriptions to the graph in OnBeforeGraphChanged and OnGraphChanged.
 * This way only the current shape and graph stay connected. The graph is kept on the
 * InteractionShape series type and brought to the front whenever the graph or style is reset.
 */
using System;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;
using SeriesTypes = TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    internal class InteractionShapePresenter : ShapePresenter
    {
        //--------------------------------------------------------------------------------
        internal InteractionShapePresenter(IGraph graph, ScopeShape shape)
            :base(graph, shape)
        { }

        /// <summary>
        /// Raised from Graph_FindModifyStartIndex with the graph as sender and the same args
        /// instance, so any value a subscriber sets on the args is visible to the graph code that
        /// raised it.
        /// </summary>
        internal event EventHandler<ModifyStartIndexEventArgs> FindModifyStartIndex;

        //--------------------------------------------------------------------------------
        #region  InteractionConvert
        public static Interactions InteractionConvert(InteractionTypes interaction)
        {
            // The mapping goes name for name, and any value without its own case, None included,
            // maps to Interactions.None.
            switch (interaction)
            {
                case InteractionTypes.SetStart:
                    
                    return Interactions.SetStart;

                case InteractionTypes.SetEnd:
                    
                    return Interactions.SetEnd;

                case InteractionTypes.Stretch:
                    
                    return Interactions.Stretch;

                case InteractionTypes.Offset:
                    
                    return Interactions.Offset;

                case InteractionTypes.MoveSelectionStart:

                    return Interactions.MoveSelectionStart;

                case InteractionTypes.MoveSelectionEnd:

                    return Interactions.MoveSelectionEnd;

                case InteractionTypes.ContinueTransform:
                    return Interactions.ContinueTransform;

                default:
                    return Interactions.None;
            }
        }

        /// <summary>
        /// This is the reverse of the overload above, so the seven named values survive a round
        /// trip, for example InteractionTypes.Offset to Interactions.Offset and back.
        /// </summary>
        public static InteractionTypes InteractionConvert(Interactions interaction)
        {
            switch (interaction)
            {
                case Interactions.SetStart:
                    
                    return InteractionTypes.SetStart;

                case Interactions.SetEnd:
                    
                    return InteractionTypes.SetEnd;

                case Interactions.Stretch:
                    
                    return InteractionTypes.Stretch;

                case Interactions.Offset:
                    
                    return InteractionTypes.Offset;

                case Interactions.MoveSelectionStart:
                    return InteractionTypes.MoveSelectionStart;

                case Interactions.MoveSelectionEnd:
                    return InteractionTypes.MoveSelectionEnd;

                case Interactions.ContinueTransform:
                    return InteractionTypes.ContinueTransform;

                default:

                    return InteractionTypes.None;
            }
        }
        #endregion
        //--------------------------------------------------------------------------------
        protected internal override void BeforeModelShapeChanged()
        {
            // Runs while ModelShape still refers to the outgoing shape, so the handler is removed
            // from that shape; without this the old shape would keep pushing its Interaction onto
            // the graph.
            base.BeforeModelShapeChanged();

            if (ModelShape is InteractionShape)
            {
                ((InteractionShape)ModelShape).InteractionChanged -= Shape_InteractionChanged;
            }
        }
        //--------------------------------------------------------------------------------
        protected internal override void OnModelShapeChanged()
        {
            base.OnModelShapeChanged();

            // A model shape that is not an InteractionShape gets no subscription and leaves
            // Graph.Interaction untouched.
            if (ModelShape is InteractionShape)
            {
                if (Graph != null)
                {
                    // Copies the current value now, because InteractionChanged only reports later
                    // changes.
                    Graph.Interaction = InteractionConvert(((InteractionShape)ModelShape).Interaction);
                }

                ((InteractionShape)ModelShape).InteractionChanged += Shape_InteractionChanged;
            }
        }
        //--------------------------------------------------------------------------------
        protected override void OnGraphChanged()
        {
            // With no graph, or a shape that is not an InteractionShape, nothing is subscribed or
            // styled here.
            if (Graph != null)
            {
                if (ModelShape is InteractionShape)
                {
                    Graph.FindModifyStartIndex += Graph_FindModifyStartIndex;

                    Graph.Interaction = InteractionConvert(((InteractionShape)ModelShape).Interaction);

                    // Reapplies the series type before the points are refreshed, so the new graph
                    // draws as an interaction shape.
                    ResetStyle();

                    Graph.BringToFront();

                    RefreshPoints();
                }
            }
        }
        //--------------------------------------------------------------------------------
        protected override void OnBeforeGraphChanged()
        {
            base.OnBeforeGraphChanged();

            if (Graph != null)
            {
                // Removing a handler that was never added is a no-op for C# events, so this is
                // harmless when the shape was not an InteractionShape at attach time.
                Graph.FindModifyStartIndex -= Graph_FindModifyStartIndex;
            }
        }
        //--------------------------------------------------------------------------------
        protected override void ResetStyle()
        {
            base.ResetStyle();

            if (Graph != null)
            {
                // Fixes the series type after the base style reset, so the base cannot leave a
                // different type in place.
                Graph.SeriesType = SeriesTypes.InteractionShape;

                Graph.BringToFront();
            }
        }
        //--------------------------------------------------------------------------------
        private void Shape_InteractionChanged(object sender, EventArgs e)
        {
            // Both checks are repeated here because the graph or shape may have been replaced
            // since the subscription was made.
            if (Graph != null)
            {
                if (ModelShape is InteractionShape)
                {
                    Graph.Interaction = InteractionConvert(((InteractionShape)ModelShape).Interaction);
                }
            }
        }
        //--------------------------------------------------------------------------------
        private void Graph_FindModifyStartIndex(object sender, ModifyStartIndexEventArgs e)
        {
            // With no subscribers the request is simply dropped and the args stay as the graph
            // filled them.
            FindModifyStartIndex?.Invoke(sender, e);
        }
    }
}
