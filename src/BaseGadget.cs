/*
 * Base gadget control that builds a tree of gadgets from XML. Load reads a node and names the
 * gadget from its Id or Type attribute. For each Section child it creates a gadget whose type
 * comes from the configuration lookup in GetTypeName, adds it to ChildGadgets and loads it
 * recursively with the same parameters. InvokeGadget, FindGadget and the unload methods walk that
 * ChildGadgets tree, while GadgetParent links each child to the gadget that created it so
 * FindGadgetByBottomUp and GetParentContentText can climb upward. Reload only copies attribute
 * values into the stored GadgetElement, so Load must have run first. Most members catch exceptions
 * and write them to the trace instead of throwing.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using Telbeno.Lmo.Common;
using System.Windows.Controls;
using System.Windows.Media;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Base class of all the Gadgets. 
    /// </summary>
    public class BaseGadget : UserControl, IGadget
    {
        /// <summary>
        /// Set by Load and Reload from the Id attribute, falling back to Type; FindGadget and
        /// FindGadgetByBottomUp match against it with ordinary string equality.
        /// </summary>
        public string GadgetName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the GadgetParent
        /// </summary>
        public object GadgetParent
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the GadgetContainer
        /// </summary>
        public PageContainer GadgetContainer
        {
            get;
            set;
        }

        public PageControl GadgetPage
        {
            get;
            set;
        }

        /// <summary>
        /// The three-argument constructor and InitControl replace this with an empty collection,
        /// but the parameterless constructor leaves it null, so InitControl is needed before Load,
        /// InvokeGadget or FindGadget on a gadget built that way.
        /// </summary>
        public Collection<IGadget> ChildGadgets
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the XML node last passed to Load; Reload edits this same instance in place, and
        /// AddBorderAndSetContent reads BorderThickness from it.
        /// </summary>
        public XElement GadgetElement
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ParentGadgetEventId
        /// </summary>
        public Guid ParentGadgetEventId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the EventId
        /// </summary>
        public Guid EventId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ContentText
        /// </summary>
        public string ContentText
        {
            get;
            set;
        }

        /// <summary>
        /// Static, so one value is shared by every gadget instance.
        /// </summary>
        public static int SelectedcmbAnalysisSignalId = -2;

        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="gadgetParent">gadgetParent</param>
        /// <param name="gadgetContainer">gadgetContainer</param>
        /// <param name="gadgetPage">gadgetPage</param>
        public BaseGadget(object gadgetParent, PageContainer gadgetContainer, PageControl gadgetPage)
        {
            try
            {
                this.GadgetParent = gadgetParent;
                this.GadgetContainer = gadgetContainer;
                this.GadgetPage = gadgetPage;
                this.ChildGadgets = new Collection<IGadget>();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Does the same wiring as the three-argument constructor for gadgets made with the
        /// parameterless one, and discards any existing children by replacing the collection.
        /// </summary>
        public void InitControl(object gadgetParent, PageContainer gadgetContainer, PageControl gadgetPage)
        {
            try
            {
                this.GadgetParent = gadgetParent;
                this.GadgetContainer = gadgetContainer;
                this.GadgetPage = gadgetPage;
                this.ChildGadgets = new Collection<IGadget>();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Contructor
        /// </summary>
        public BaseGadget()
        {
        }
        /// <summary>
        /// The accessors ignore subscribers, so adding a handler to this event has no effect unless
        /// a derived class overrides it.
        /// </summary>
        [SuppressMessage(@"Microsoft.Design", @"CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        public virtual event Action<object, EventArgs> OnGadgetEventHandler
        {
            add { }
            [SuppressMessage(@"Microsoft.Design", @"CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
            remove { }
        }

        /// <summary>
        /// InvokeGadget
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="parameters">parameters</param>
        public virtual void InvokeGadget(object sender, object parameters)
        {
            try
            {
                // Forwards the same sender and parameters depth-first to every child; an exception
                // from one child ends the loop, so the children after it are not invoked.
                foreach (var child in this.ChildGadgets)
                {
                    child.InvokeGadget(sender, parameters);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Load
        /// </summary>
        /// <param name="gadgetNode">gadgetNode</param>
        /// <param name="parameters">parameters</param>
        public virtual void Load(XElement gadgetNode, object parameters)
        {
            try
            {
                // Both arguments must be non-null; otherwise the gadget keeps its previous element
                // and children untouched.
                if (gadgetNode == null || parameters == null)
                {
                    return;
                }

                // Clearing first keeps a repeated Load from stacking a second set of children; the
                // old children are only dropped here, not unloaded.
                this.ChildGadgets.Clear();

                this.GadgetElement = gadgetNode;
                if (gadgetNode.Attributes().Count() > 0)
                {
                    // Id wins over Type, e.g. a node with Type="Grid" Id="Main" gets GadgetName
                    // Main, while one with only Type="Grid" gets Grid.
                    this.GadgetName = gadgetNode.Attribute("Id") == null ? gadgetNode.Attribute("Type").Value : gadgetNode.Attribute("Id").Value;
                }

                foreach (XElement sectionNode in gadgetNode.Elements("Section"))
                {
                    // The child receives this gadget as its parent and shares the same container
                    // and page, so every type resolved here needs a constructor with those three
                    // parameters; a null type from GetTypeName makes this call throw, and the
                    // outer catch then stops building the remaining sections.
                    var child = (IGadget)Activator.CreateInstance(BaseGadget.GetTypeName(sectionNode.Attribute("Type").Value), this, this.GadgetContainer, this.GadgetPage);
                    this.ChildGadgets.Add(child);
                    // The child is added before it loads, so it is already part of the tree while
                    // its own sections are being built.
                    child.Load(sectionNode, parameters);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Gives the section the values that the new definition has for its attributes
        /// </summary>
        protected static void TakeValues(XElement section, XElement newNode)
        {
            // Only attributes already present on the section are updated: attributes that exist
            // only on newNode are not added, and ones missing from newNode keep their old values.
            // Example: section A=1 B=2 with newNode A=5 C=9 becomes A=5 B=2.
            foreach (var attrib in section.Attributes().Where(attrib => newNode.Attribute(attrib.Name) != null))
            {
                attrib.Value = newNode.Attribute(attrib.Name).Value;
            }
        }

        /// <summary>
        /// Reload
        /// </summary>
        /// <param name="newNode">newNode</param>
        public virtual void Reload(XElement newNode)
        {
            try
            {
                if (newNode == null)
                {
                    return;
                }
                // Child gadgets and the element's child nodes are not rebuilt; only attribute
                // values change.
                TakeValues(this.GadgetElement, newNode);
                
                // Recomputed because TakeValues may have changed Id or Type.
                this.GadgetName = this.GadgetElement.Attribute("Id") == null ? this.GadgetElement.Attribute("Type").Value : this.GadgetElement.Attribute("Id").Value;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// AddBorderAndSetContent
        /// </summary>
        /// <param name="gridObj">gridObj</param>
        public void AddBorderAndSetContent(UIElement gridObj)
        {
            // Without a BorderThickness attribute the given element becomes the content directly,
            // with no border.
            if (this.GadgetElement.Attribute("BorderThickness") != null)
            {
                string borderValue = this.GadgetElement.Attribute("BorderThickness").Value;
                try
                {
                    // The value must be four comma-separated numbers read with the invariant
                    // culture, e.g. "1,0,1,2" gives left 1, top 0, right 1, bottom 2; any other
                    // count shows the content without a border.
                    string[] thicknessArr = borderValue.Split(',');
                    if (thicknessArr.Count() == 4)
                    {
                        double[] borderThickness = new double[thicknessArr.Count()];
                        for (int index = 0; index < thicknessArr.Count(); index++)
                        {
                            borderThickness[index] = Convert.ToDouble(thicknessArr[index], CultureInfo.InvariantCulture);
                        }

                        // A null gridObj means only the thickness and brush of the Border already
                        // in Content are updated; if Content is not a Border nothing changes.
                        if (gridObj != null)
                        {
                            var border = new Border
                            {
                                BorderThickness = new Thickness(borderThickness[0], borderThickness[1], borderThickness[2], borderThickness[3]),
                                BorderBrush = Brushes.LightGray,
                                Child = gridObj
                            };
                            this.Content = border;
                        }
                        else
                        {
                            var border = this.Content as Border;
                            if (border != null)
                            {
                                border.BorderThickness = new Thickness(borderThickness[0], borderThickness[1], borderThickness[2], borderThickness[3]);
                                border.BorderBrush = Brushes.LightGray;
                            }
                        }
                    }
                    else if (gridObj != null)
                    {
                        // not four sides: the content goes without a border
                        this.Content = gridObj;
                    }
                }
                catch (NullReferenceException nullex)
                {
                    AddInTrace.WriteException(nullex);
                }
            }
            else if (gridObj != null)
            {
                this.Content = gridObj;
            }
        }

        /// <summary>
        /// Gets the TypeName
        /// </summary>
        /// <param name="nameInConfig">nameInConfig</param>
        /// <returns>Returns Type</returns>
        public static Type GetTypeName(string nameInConfig)
        {
            try
            {
                // Jurisdiction is looked up under the ContentType entry, so both names resolve to
                // the same type.
                if (nameInConfig == "Jurisdiction")
                {
                    nameInConfig = "ContentType";
                }

                string nameSpace = TelbenoConfiguration.TelbenoConfigurationInstance.GetTypeName(nameInConfig);
                // An empty configured name yields null, and Type.GetType also returns null when
                // the name cannot be resolved.
                return !string.IsNullOrEmpty(nameSpace) ? Type.GetType(nameSpace) : null;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// FindGadget
        /// </summary>
        /// <param name="name">name</param>
        /// <returns>Returns IGadget</returns>
        public IGadget FindGadget(string name)
        {
            try
            {
                IGadget foundGadget = null;
                // Depth-first, pre-order search of this gadget, then each child subtree in order;
                // the first match wins, so a duplicated name resolves to the gadget met earliest.
                if (this.GadgetName == name)
                {
                    foundGadget = this;
                }
                else
                {
                    foreach (IGadget child in this.ChildGadgets)
                    {
                        foundGadget = child.FindGadget(name);
                        if (foundGadget != null)
                        {
                            return foundGadget;
                        }
                    }
                }

                return foundGadget;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        public IGadget FindGadgetByBottomUp(string name)
        {
            try
            {
                // Searches this gadget and its subtree as FindGadget does, then repeats from the
                // parent, whose search covers this subtree again before climbing further.
                if (GadgetName == name)
                {
                    return this;
                }
                else
                {
                    IGadget foundGadget = null;
                    foreach (IGadget child in ChildGadgets)
                    {
                        foundGadget = child.FindGadget(name);
                        if (foundGadget != null)
                            return foundGadget;
                    }

                    // Climbing stops at the first GadgetParent that is not an IGadget, such as a
                    // container passed in as parent, and then returns null.
                    return GadgetParent is IGadget ? (GadgetParent as IGadget).FindGadgetByBottomUp(name) : null;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Unloads the gadget 
        /// </summary>
        public virtual void UnloadControl()
        {
        }

        /// <summary>
        /// Unloads the gadget 
        /// </summary>
        public void UnloadGadget()
        {
            try
            {
                // The derived cleanup hook runs first, while container, page and parent references
                // are still set; then those references are dropped and each child, which must
                // derive from BaseGadget for the cast, is unloaded recursively.
                UnloadControl();

                this.GadgetContainer = null;
                this.GadgetPage = null;
                this.GadgetParent = null;
                if (this.ChildGadgets != null && this.ChildGadgets.Count > 0)
                {
                    foreach (var child in this.ChildGadgets)
                    {
                        ((BaseGadget)child).UnloadGadget();
                    }
                }

                this.ChildGadgets.Clear();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Unloads all the child gadgets - Call this function before refreshing the Gadget with latest loaded contents
        /// </summary>
        public void RefreshGadget()
        {
            try
            {
                // Unlike UnloadGadget this keeps GadgetContainer, GadgetPage and GadgetParent, so
                // the same gadget can be loaded again afterwards.
                this.UnloadControl();

                if (this.ChildGadgets != null && this.ChildGadgets.Count > 0)
                {
                    foreach (var child in this.ChildGadgets)
                    {
                        ((BaseGadget)child).UnloadGadget();
                    }
                }

                this.ChildGadgets.Clear();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Returns the ContentText of gadgetParent; when fetchFromHierarchy is true and that text
        /// is null or empty, it climbs through GadgetParent until a non-empty text is found or a
        /// parent that is not a BaseGadget ends the walk with null. Example: parent text "" and
        /// grandparent "Doc" give "Doc" with true and "" with false.
        /// </summary>
        public static string GetParentContentText(bool fetchFromHierarchy, object gadgetParent)
        {
            string data = null;
            try
            {
                BaseGadget gadget = gadgetParent as BaseGadget;
                if (gadget != null)
                {
                    data = gadget.ContentText;

                    if (fetchFromHierarchy && string.IsNullOrEmpty(data))
                    {
                        return BaseGadget.GetParentContentText(fetchFromHierarchy, gadget.GadgetParent);
                    }
                }
            }
            catch (NullReferenceException nullex)
            {
                AddInTrace.WriteException(nullex);
            }

            return data;
        }

    }
}
