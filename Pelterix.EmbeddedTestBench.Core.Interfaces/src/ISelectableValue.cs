/*
 * One choice in a checkbox, radio-button or button selection: its text, whether it is selected,
 * and an expected selection that may be null.
 */
using System.ComponentModel;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces;

public interface ISelectableValue : IXmlExportable, INotifyPropertyChanged, ICanBeDirty, IDeepCopyable<ISelectableValue>
{
    string DisplayText { get; set; }
    bool IsSelected { get; set; }
    bool? ExpectedSelection { get; set; }
}
