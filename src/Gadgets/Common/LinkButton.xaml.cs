/*
 * A Button subclass with two public Guid fields, one for an event and one for its parent gadget's
 * event. Its constructor loads the XAML markup and logs any failure instead of throwing it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telbeno.Lmo.Gadgets
{
  /// <summary>
  /// Interaction logic for LinkButton.xaml
  /// </summary>
  public partial class LinkButton : Button
  {
    #region Public Fields
    public Guid EventId;
    public Guid ParentGadgetEventId;
    #endregion

    #region Constructors
    public LinkButton()
    {
        try
        {
            InitializeComponent();

        }
        catch (Exception excp)
        {
            Logger.AddInTrace.WriteException(excp);
        }
    }
    #endregion

  }
}
