/*
 * Defines the base for scope shapes: a container whose only permitted children are ShapeStyle and
 * PropertyUpdater members, while derived classes supply the plot points. Adding or removing a
 * child attaches or detaches event handlers, so a style's visibility change refreshes the icon and
 * an updater's change re-raises property attribute changes. A display color change is first
 * checked in OnDisplayColorValidating, which sets a flag that OnDisplayColorChanged reads to
 * decide whether the style's fill follows, possibly after asking the user. Saving writes a
 * recursive clone into a Shapes folder under the scope functions folder, so this instance itself
 * is not renamed or recolored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.ProjectBase.Interfaces;
using System.Drawing;
using System.Xml.Serialization;
using System.IO;
using TwinCAT.Measurement.ProjectBase.QuestionManager;
using System.Collections.ObjectModel;

namespace TwinCAT.Measurement.Scope.API.Model
{
    public abstract class ScopeShape : ScopeMemberContainerBase, IHighlightable
    {
        /// <summary>
        /// handles the change of the fillcolor
        /// </summary>
        private bool ChangeFillColor = false;

        #region Events

        /// <summary>
        /// Refreshs the ploting points
        /// </summary>
        public event EventHandler RefreshPoints;

        /// <summary>
        /// Raises the Refresh Points Event
        /// </summary>
        protected void RaiseRefreshPoints()
        {
            RefreshPoints?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// creates a ScopeView.Shape instance
        /// </summary>
        public ScopeShape() : base()
        {
            // Plum is treated specially elsewhere in this class: a fill with Plum's RGB follows
            // every display color change without asking, and saving without KeepColor resets both
            // colors to Plum.
            DisplayColor = Color.Plum;
            // Suffix is the extension passed to the free path lookup in Save; a save name already
            // ending in .svshape is stripped before use.
            Suffix = ".svshape";
            Name = Measurement.Scope.API.Properties.Resource.ScopeShape_ScopeShape_Scope_Shape;
            HelpString = "ScopeView_Shape";
        }

        /// <summary>
        /// This constructor is a copy constructor which uses a deep copy
        /// </summary>
        /// <param name="scopeShape">Target for the copy</param>
        public ScopeShape(ScopeShape scopeShape) : base(scopeShape) { }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the Plotpoints
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public abstract ReadOnlyCollection<double[]> ShapePoints { get; }

        /// <summary>
        /// Returns the members of type ShapeStyle
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public ShapeStyle Style => SubMember.OfType<ShapeStyle>().FirstOrDefault();

        /// <summary>
        /// Color change handling
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Appearance")]
        [Browsable(true)]
        [ReadOnly(false)]
        [ResourceDisplayName("ScopeShape.Color")]
        [Description("")]
        [Visible(true)]
        public override Color DisplayColor
        {
            // Re-declared only to attach property grid attributes; storage and change notification
            // stay in the base implementation.
            get => base.DisplayColor; set => base.DisplayColor = value;
        }

        #endregion

        #region Methods

        #region Save - Subfunctions

        /// <summary>
        /// Propertyupdater changed
        /// </summary>
        /// <param name="propertyUpdater">Added/Removed Propertyupdater</param>
        protected virtual void addedPropertyUpdater(PropertyUpdater propertyUpdater)
        {
            // Null input is ignored; both updater events go to one handler that re-raises
            // OnPropertyAttributesChanged, and the call below reports the new updater the same
            // way.
            if (propertyUpdater != null)
            {
                propertyUpdater.ReferenceAcquisitionInterpreterChanged += propertyUpdater_ConfigChanged;
                propertyUpdater.PropertyNameChanged += propertyUpdater_ConfigChanged;

                OnPropertyAttributesChanged();
            }
        }
        /// <summary>
        /// Propertyupdater changed
        /// </summary>
        /// <param name="propertyUpdater">Added/Removed Propertyupdater</param>
        protected virtual void removedPropertyUpdater(PropertyUpdater propertyUpdater)
        {
            if (propertyUpdater != null)
            {
                propertyUpdater.ReferenceAcquisitionInterpreterChanged -= propertyUpdater_ConfigChanged;
                propertyUpdater.PropertyNameChanged -= propertyUpdater_ConfigChanged;

                OnPropertyAttributesChanged();

                // Runs after the handlers are detached, so the removed updater no longer holds its
                // _PropertySetter reference.
                propertyUpdater._PropertySetter = null;
            }
        }

        #endregion

        protected virtual void Save(object o)
        {
            // Entry point for the SaveToShapeFolder menu command: an object array whose first two
            // items are a string and a bool selects the named save with that KeepColor; anything
            // else, including null, saves under the shape's own name with colors reset.
            if (o is object[] parameters && parameters.Length >= 2 && parameters[0] is string filename && parameters[1] is bool keepColor)
                Save(keepColor, filename);
            else
                Save();
        }

        /// <summary>
        /// Saves the shape into the default directory
        /// </summary>
        protected virtual void Save(bool KeepColor = false, string Name = "")
        {
            try
            {
                // Without a configured functions folder an exception is thrown, but the catch
                // below passes every exception from this body to Errorhandler, so callers of this
                // overload do not receive it.
                if (!string.IsNullOrEmpty(ScopeProjectBase.ScopeViewFunctionsFolder))
                {
                    string sFolderPath = System.IO.Path.Combine(ScopeProjectBase.ScopeViewFunctionsFolder, "Shapes");   
                    if (!Directory.Exists(sFolderPath))
                    {
                        System.IO.Directory.CreateDirectory(sFolderPath);
                    }

                    // Chooses the file's base name: empty falls back to this shape's Name, e.g.
                    // Circle.svshape becomes Circle, and other names are used as given.
                    if (Name == string.Empty)
                    {
                        Name = this.Name;
                    }
                    else if (Name.EndsWith(".svshape"))
                    {
                        Name = System.IO.Path.GetFileNameWithoutExtension(Name);
                    }

                    // Unlike the public overload, KeepColor defaults to false here, so the
                    // parameterless call from Save(object) writes Plum colors.
                    Save(InteractionHelper.GetFreeFilePath(sFolderPath, Name, Suffix, 100), KeepColor, Name);
                }
                else
                {
                    throw new InvalidOperationException(Measurement.Scope.API.Properties.Resource.ScopeShape_Save_Could_not_load_default_Shape_Folder);
                }
            }
            catch (Exception e)
            {
                Errorhandler(e);
            }
        }

        /// <summary>
        /// Works on a recursive clone, so renaming and recoloring never touch this shape. With an
        /// empty Name the clone is named after the file, e.g. a path ending in Box.svshape gives
        /// Box.
        /// </summary>
        public void Save(string FilePath, bool KeepColor = true, string Name = "")
        {
            ScopeShape ShapeCopy = CloneRecursive() as ScopeShape;
            if (ShapeCopy != null)
            {
                ShapeCopy.Name = string.IsNullOrEmpty(Name) ? Path.GetFileNameWithoutExtension(FilePath) : Name;
                // Resetting colors needs a style; without one the clone keeps its display color as
                // well. The fill becomes Plum but keeps the style's current transparency, e.g.
                // alpha 50 stays 50.
                if (!KeepColor && ShapeCopy.Style != null)
                {
                    ShapeCopy.DisplayColor = Color.Plum;
                    ShapeCopy.Style.FillColor = Color.FromArgb(ShapeCopy.Style.FillTransparency, Color.Plum);
                }

                // A missing target file is created empty and its stream disposed at once, before
                // SaveToFile writes the clone to that path.
                if (!File.Exists(FilePath))
                {
                    File.Create(FilePath).Dispose();
                }
                ShapeCopy.SaveToFile(FilePath);
            }
        }

        /// <summary>
        /// Gets the Commands
        /// </summary>
        /// <returns></returns>
        public override MenuCommand[] GetCommands()
        {
            // Appends two commands to the base list: SwitchVisible casts its argument to bool and
            // sets the style's Visible, doing nothing without a style, with its initial state
            // taken from the style or true when there is none; SaveToShapeFolder calls
            // Save(object).
            return new List<MenuCommand>(base.GetCommands())
            {
                 new MenuCommand("SwitchVisible", x => {if (Style != null) Style.Visible = ((bool)x); } ,true,true,Style?.Visible ?? true),
                 new MenuCommand("SaveToShapeFolder", Save ,true,true,true)
            }.ToArray();
        }

        /// <summary>
        /// Updates the attributes of the properties for all sub-memebers of this instance
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();

            // Runs after the base update; at runtime DisplayColor is shown, named ScopeShape.Color
            // and placed in the Style category rather than the Appearance category of its
            // attribute.
            SetBrowsable(true, "DisplayColor");
            SetDisplayName("ScopeShape.Color", "DisplayColor");
            SetCategory("Style", "DisplayColor");
        }

        /// <summary>
        /// Checks if sub-members are allowed to be added and inserts them
        /// </summary>
        /// <param name="add">New sub-member</param>
        protected override void _AddMember(MeasurementMemberBase add)
        {
            // Children other than ShapeStyle or PropertyUpdater throw WrongChildTypeException. An
            // added style first removes every existing style, so it replaces any previous one and
            // the Style property then finds it.
            if (!(add is ShapeStyle || add is PropertyUpdater))
            {
                throw new WrongChildTypeException(this, add);
            }
            else if (add is ShapeStyle && SubMember.OfType<ShapeStyle>().Count() > 0)
            {
                while (SubMember.OfType<ShapeStyle>().Count() > 0)
                {
                    RemoveMember(SubMember.OfType<ShapeStyle>().First());
                }
            }

            base._AddMember(add);
        }

        /// <summary>
        /// Implements the setting of all properties
        /// </summary>
        /// <param name="org">Copy source</param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
        }

        #endregion

        #region Color Handling

        /// <summary>
        /// Validation for the color change
        /// </summary>
        /// <param name="value">new Color</param>
        /// <returns>true, when valid</returns>
        protected override bool OnDisplayColorValidating(Color value)
        {
            // Keeps the base veto. Changes from or to Plum leave the flag unset, so those changes
            // never prompt the user.
            if (!base.OnDisplayColorValidating(value)) return false;
            if (this.DisplayColor != Color.Plum && value != Color.Plum)
            {
                ChangeFillColor = true;
            }
            return true;
        }

        /// <summary>
        /// Handles the color change
        /// </summary>
        protected override void OnDisplayColorChanged()
        {
            base.OnDisplayColorChanged();
            ShapeStyle style = SubMember.OfType<ShapeStyle>().FirstOrDefault();
            if (style != null)
            {
                // Both sides are rebuilt with alpha 255 so only RGB is compared: a fill with
                // Plum's RGB at any transparency follows the new display color without a question
                // and keeps its own alpha.
                if (Color.FromArgb(255, style.FillColor) == Color.FromArgb(255, Color.Plum))
                {
                    style.FillColor = Color.FromArgb(style.FillColor.A, DisplayColor);
                }
                else if (ChangeFillColor && Color.FromArgb(255, DisplayColor) != Color.FromArgb(255, style.FillColor))
                {
                    // Reached only after a non-Plum to non-Plum change when the fill's RGB differs
                    // from the new display color; the user is asked whether the fill should
                    // follow, and any answer but Yes leaves it unchanged.
                    IAnswer answer = null;

                    if (!SuppressMessages)
                    {
                        answer = QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(
                            new YesNoQuestion(
                                Measurement.Scope.API.Properties.Resource.Message_SeriesStyle_LineColorToFillColor_Title,
                                Measurement.Scope.API.Properties.Resource.Message_SeriesStyle_LineColorToFillColor_Text,
                                "LineColorToFillColor",
                                StandardAnswers.Cancel));
                    }

                    // With messages suppressed no question is asked and the fill follows as if Yes
                    // had been answered.
                    if (SuppressMessages || answer is StandardAnswer standardAnswer && standardAnswer.Result == StandardAnswers.Yes)
                    {
                        style.FillColor = Color.FromArgb(style.FillColor.A, DisplayColor);
                    }
                }
                // Cleared after every change handled while a style exists, so the flag from one
                // change does not decide the next.
                ChangeFillColor = false;
            }
            // Runs whether or not a style exists, so the icon reflects the new display color.
            RefreshIcon();
        }

        #endregion

        #region Sub member handling

        /// <summary>
        /// Checks if the sub-member is added
        /// </summary>
        /// <param name="Added">New sub-member</param>
        protected override void OnSubMemberAdded(MeasurementMemberBase Added)
        {
            // Handlers attached here are detached in OnSubMemberRemoved; both overrides act before
            // handing on to the base.
            if (Added is ShapeStyle style)
            {
                RefreshIcon();

                style.VisibleChanged += Style_VisibleChanged;
            }
            else if (Added is PropertyUpdater propertyUpdater)
            {
                addedPropertyUpdater(propertyUpdater);
            }
            base.OnSubMemberAdded(Added);
        }

        /// <summary>
        /// Detaches the handlers of the removed sub-member
        /// </summary>
        /// <param name="Removed">Removed sub-Member</param>
        protected override void OnSubMemberRemoved(MeasurementMemberBase Removed)
        {
            if (Removed is ShapeStyle style)
            {
                style.VisibleChanged -= Style_VisibleChanged;
            }
            else if (Removed is PropertyUpdater propertyUpdater)
            {
                removedPropertyUpdater(propertyUpdater);
            }
            base.OnSubMemberRemoved(Removed);
        }

        /// <summary>
        /// Refreshes the icon
        /// </summary>
        private void Style_VisibleChanged(object sender, EventArgs e)
        {
            RefreshIcon();
        }

        #endregion

        #region Highlightmethodes

        /// <summary>
        /// Raises Event Highlight
        /// Shape should become highlighted
        /// </summary>
        public event EventHandler Hightlight;

        /// <summary>
        /// Raises the Highlight Event
        /// </summary>
        public void Highlight()
        {
            Hightlight?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        public override AcquisitionInterpreter GetInterpeter(Guid guid)
        {
            // Asks each PropertyUpdater child in turn and returns the first interpreter it finds
            // for the guid, or null when none has it.
            foreach (PropertyUpdater propertyUpdater in base.GetSubMember<PropertyUpdater>())
            {
                if (propertyUpdater.FindInterpreter(guid, out AcquisitionInterpreter interpret))
                {
                    return interpret;
                }
            }
            return null;
        }
        /// <summary>
        /// Shared handler for both updater events registered in addedPropertyUpdater.
        /// </summary>
        private void propertyUpdater_ConfigChanged(object sender, EventArgs e)
        {
            OnPropertyAttributesChanged();
        }
    }
}
