using System.Drawing;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Common;

/// <summary>
/// This interface has to be implemented in order to have the option to
/// show an icon in the Visualization.
/// </summary>
public interface IWithIcon
{
    /// <summary>
    /// Retrieve the Icon as a Bitmap.
    /// </summary>
    /// <returns>Icon as Bitmap</returns>
    Bitmap RetrieveIcon();
}
