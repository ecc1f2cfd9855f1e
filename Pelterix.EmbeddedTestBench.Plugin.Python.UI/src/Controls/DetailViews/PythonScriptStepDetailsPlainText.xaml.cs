using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model;

namespace Pelterix.EmbeddedTestBench.Plugin.Python.UI.Controls.DetailViews
{
  /// <summary>
  ///   Interaction logic for
  ///   PythonScriptStepDetailsPlainText.xaml
  /// </summary>
  public partial class PythonScriptStepDetailsPlainText : PythonDetailsViewBase, INotifyPropertyChanged
  {
    #region Constructors
    /// <summary>
    ///   Constructor
    /// </summary>
    /// <param name="result"> The detail result to display </param>
    public PythonScriptStepDetailsPlainText (PythonDetailResult result) : base (result)
    {
      ArgumentNullException.ThrowIfNull (result);

      // Starts from the lines already recorded, so output produced before this view was created
      // still appears.
      lines = new List<string> (result.Data.Select (s => s.Line));
      DataContext = this;
      InitializeComponent ();
    }
    #endregion

    #region Methods
    /// <inheritdoc />
    protected override void OnLineAdded (Object? sender, LineAddedEventArgs? e)
    {
      SinglePythonDataLine? line = e?.Line;

      if (!line.IsNullOrWhiteSpace)
      {
        lines.Add (line.Line);
        // Text is computed from the list rather than stored, so bindings only re-read it when this
        // notification is raised.
        PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (nameof (Text)));
      }
    }

    /// <inheritdoc />
    protected override void OnReset (Object sender, EventArgs e)
    {
      lines.Clear ();
      // Joining an empty list gives an empty string, so bound elements show nothing after a reset.
      PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (nameof (Text)));
    }
    #endregion

    #region Properties
    /// <inheritdoc />
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    ///   The output from the Python script
    /// </summary>
    public String Text => String.Join (Environment.NewLine, lines);
    #endregion

    #region Fields
    private readonly List<String> lines;
    #endregion
  }
}
