using Pelterix.EmbeddedTestBench.Core.Interfaces;
using System.Reflection;

namespace Pelterix.EmbeddedTestBench.Core.Model;

/// <summary>
/// Combines advanced infos to property with infos to property (info?)
/// </summary>
public class KeyPropertyWithNames : ModelBase, IKeyPropertyWithNames
{
	private PropertyInfo property;
	private string displayName;
	private string csvColumnName;

	/// <summary>
	/// The property the names belong to.
	/// </summary>
	public PropertyInfo IKeyProperty
	{
		get => property;
		set => SetProperty(ref property, value);
	}

	/// <summary>
	/// The derived display name of the <see cref="IKeyProperty"/>.
	/// </summary>
	public string DisplayName
	{
		get => displayName;
		set => SetProperty(ref displayName, value);
	}

	/// <summary>
	/// The derived name of the associated csv column of the <see cref="IKeyProperty"/>.
	/// </summary>
	public string CsvColumnName
	{
		get => csvColumnName;
		set => SetProperty(ref csvColumnName, value);
	}

	/// <summary>
	/// The ModelBase constructor already marked this object dirty. No handlers can be attached yet,
	/// so these setters notify no one.
	/// </summary>
	public KeyPropertyWithNames(PropertyInfo prop, string colName)
	{
		IKeyProperty = prop;
		// DisplayName starts empty rather than null.
		DisplayName = string.Empty;
		CsvColumnName = colName;
	}
}
