using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data.Fields;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;

namespace Lantedor.Synergis.Windows.Data.Search
{
	/// <summary>
	/// Defines a set of custom field helper methods.
	/// </summary>
	public static class SearchResultsHelper
	{
		#region Constants
		/// <summary>
		/// Custom field column names have the form CF_&lt;entity type int&gt;_&lt;guid in N
		/// format&gt;, for example CF_3_&lt;32 hex digits&gt;.
		/// </summary>
		private const string CustomFieldTag = "CF";
		private const char CustomFieldSeparator = '_';
		#endregion

		#region Public methods

		/// <summary>
		/// Returns the data colum matching <paramref name="fieldName"/> in <paramref name="dt" />.
		/// A new data column is added if there is no match.
		/// </summary>
		/// <param name="dt">The data column collection to add to.</param>
		/// <param name="fieldName">The column to look for in <paramref name="dt"/>.</param>
		/// <param name="type">The column type</param>
		/// <returns>The <see cref="DataColumn"/> in <paramref name="dt" /> that match <paramref name="fieldName" />.</returns>
		public static DataColumn InsertColumn(DataTable dt, string fieldName, Type type)
		{
			DataColumn dc;
			// Existing columns are returned unchanged, so a differing type argument is ignored for
			// them.
			if (dt.Columns.Contains(fieldName))
			{
				// No need to add that column, it already exists.
				dc = dt.Columns[fieldName];
			}
			else
			{
				//Add the column
				dc = dt.Columns.Add(fieldName, type);
			}
			return dc;
		}

		/// <summary>
		/// Gets the columns enumeration IEnumerable.
		/// </summary>
		/// <param name="dt"> Datatable to get the columns from </param>
		/// <remarks>
		/// Mostly used for foreach loops
		/// </remarks>
		/// <returns>IEnumerable of columns</returns>
		public static IEnumerable<DataColumn> GetColumnsEnumerator(DataTable dt)
		{
			// Copying into a list lets callers iterate with LINQ and keeps iteration valid if the
			// column collection changes afterwards.
			var list = new List<DataColumn>();
			foreach (DataColumn dc in dt.Columns)
			{
				list.Add(dc);
			}
			return list;
		}

		/// <summary>
		/// Returns a sentinel field from a column name. This call is extrememly slow. Should not be called in a loop.
		/// </summary>
		/// <param name="workspace">The workspace.</param>
		/// <param name="columnName">The name of the column.</param>
		/// <returns>A sentinel field or null if not found.</returns>
		public static Field GetCustomFieldFromColumnName(IWorkspace workspace, String columnName)
		{
			var tagWithSeparator = CustomFieldTag + CustomFieldSeparator;
			if (columnName == null || !columnName.StartsWith(tagWithSeparator))
				return null;

			// The N-format GUID has no hyphens or underscores, so a valid name always splits into
			// exactly three parts.
			var parts = columnName.Split(CustomFieldSeparator);
			if (parts.Length == 3)
			{
				int entityTypeInt;
				if (int.TryParse(parts[1], out entityTypeInt))
				{
					var customFieldGuid = Guid.Empty;
					// A malformed GUID part leaves Guid.Empty, and the method then returns null
					// instead of throwing.
					try
					{
						customFieldGuid = new Guid(parts[2]);
					}
					catch (FormatException)
					{
					}
					catch (OverflowException)
					{
					}

					if (customFieldGuid != Guid.Empty)
					{
						// Simply retrieve the CF associated to the CF guid.
						if (workspace == null)
						{
							throw new InvalidOperationException("Workspace should be initialized prior to calling this method");
						}
						var activeDirectoryDomainBo = workspace.Proxy.EntityManager.SystemConfiguration;
						if (activeDirectoryDomainBo != null)
						{
							var customField = activeDirectoryDomainBo.GetCustomField(customFieldGuid);
							if (customField != null)
							{
								// The column name is rebuilt in canonical form, so converters
								// receive the normalized name rather than the input string.
								var modelColumnName = GetCustomFieldUniqueColumnName(customField, (EntityType)entityTypeInt);
								return BuildCustomFieldField(workspace, customField, modelColumnName);
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the name of the custom field unique column.
		/// </summary>
		/// <param name="customField">The custom field.</param>
		/// <param name="entityType">The entity type.</param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentNullException">customField</exception>
		public static String GetCustomFieldUniqueColumnName(ICustomField customField, EntityType entityType)
		{
			if (customField == null)
				throw new ArgumentNullException();

			// The N format is required so the GUID contributes no separators and the name stays
			// parseable by GetCustomFieldFromColumnName.
			var customFieldGuid = customField.Guid.ToString("N");

			var builder = new StringBuilder();

			builder.Append(CustomFieldTag);
			builder.Append(CustomFieldSeparator);
			builder.Append((int)entityType);
			builder.Append(CustomFieldSeparator);
			builder.Append(customFieldGuid);

			return builder.ToString();
		}

		/// <summary>
		/// Create a new instance of the <see cref="CustomFieldField" /> class
		/// </summary>
		/// <param name="workspace"></param>
		/// <param name="customField"></param>
		/// <param name="fieldName"></param>
		/// <returns></returns>
		/// <exception cref="ArgumentNullException">Parameter workspace or customField is null.</exception>
		public static CustomFieldField BuildCustomFieldField(IWorkspace workspace, ICustomField customField, String fieldName)
		{
			if (workspace == null)
			{
				throw new ArgumentNullException("workspace");
			}
			if (customField == null)
			{
				throw new ArgumentNullException("customField");
			}

			var field = new CustomFieldField(customField, true);

			switch (customField.ValueType)
			{
				case CustomFieldType.Boolean:
					ApplyBooleanDataTemplate(field);
					break;
				case CustomFieldType.EntityReference:
					// Two converters with the same field name render the entity icon and its name;
					// the name converter is also used for printing.
					var imageConverter = new CustomFieldEntityConverter(fieldName, CustomFieldEntityConverter.ConversionType.Image);
					imageConverter.Initialize(workspace);
					var nameConverter = new CustomFieldEntityConverter(fieldName, CustomFieldEntityConverter.ConversionType.Name);
					nameConverter.Initialize(workspace);
					DataTemplate dataTemplate = BuildEntityDataTemplateWithMultiValue(
						imageConverter,
						nameConverter);

					field.DataTemplate = dataTemplate;
					field.PrintValueConverter = nameConverter;
					break;
				case CustomFieldType.Image:
					field.IsImage = true;
					var converter = new CustomFieldImageConverter(workspace, fieldName);
					field.DisplayValueConverter = converter;
					field.PrintValueConverter = converter;

					// Image cells are capped at 60 by 60 device-independent pixels; the image
					// keeps its size if it is smaller.
					DataTemplate columnDataTemplate = BuildImageDataTemplateWithMultiBinding(
						converter,
						60,
						60);

					field.DataTemplate = columnDataTemplate;
					break;
				default:
					var defaultConverter = new CustomFieldDefaultConverter();
					field.DisplayValueConverter = defaultConverter;
					field.PrintValueConverter = defaultConverter;
					break;
			}

			return field;
		}

		/// <summary>
		/// Builds the entity data template with multi value.
		/// </summary>
		/// <param name="imageConverter">The image converter.</param>
		/// <param name="nameConverter">The name converter.</param>
		/// <returns></returns>
		public static DataTemplate BuildEntityDataTemplateWithMultiValue(IMultiValueConverter imageConverter, IMultiValueConverter nameConverter)
		{
			var dataTemplate = new DataTemplate();
			var panelFactory = new FrameworkElementFactory(typeof(StackPanel));
			panelFactory.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

			var imageFactory = new FrameworkElementFactory(typeof(Image));
			imageFactory.SetValue(FrameworkElement.HeightProperty, 16.0);
			imageFactory.SetValue(FrameworkElement.WidthProperty, 16.0);
			imageFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(4));
			// The converter receives three values in this order: the Image element itself, the row
			// item, and the row's ItemArray.
			var imageBinding = new MultiBinding { Converter = imageConverter };
			var selfDataRowBinding = new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.Self) };

			// DataRow's ItemArray
			var rowValuesBinding = new Binding { Path = new PropertyPath("Row.ItemArray") };
			imageBinding.Bindings.Add(selfDataRowBinding);
			// An empty Binding passes the whole data context, the row view, as the second value.
			imageBinding.Bindings.Add(new Binding());
			imageBinding.Bindings.Add(rowValuesBinding);

			imageFactory.SetBinding(Image.SourceProperty, imageBinding);
			panelFactory.AppendChild(imageFactory);

			var textFactory = new FrameworkElementFactory(typeof(TextBlock));

			var nameBinding = new MultiBinding { Converter = nameConverter };
			var selfRowBinding = new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.Self) };
			// DataRow's ItemArray
			var rowPropertyBinding = new Binding { Path = new PropertyPath("Row.ItemArray") };
			nameBinding.Bindings.Add(selfRowBinding);
			nameBinding.Bindings.Add(new Binding());
			nameBinding.Bindings.Add(rowPropertyBinding);

			textFactory.SetBinding(TextBlock.TextProperty, nameBinding);
			textFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
			textFactory.SetValue(FrameworkElement.HeightProperty, 16.0);
			panelFactory.AppendChild(textFactory);

			dataTemplate.VisualTree = panelFactory;
			return dataTemplate;
		}

		/// <summary>
		/// Builds the image data template with multi binding.
		/// </summary>
		/// <param name="fieldConverter">The field converter.</param>
		/// <param name="maxHeight">Height of the max.</param>
		/// <param name="maxWidth">Width of the max.</param>
		/// <returns></returns>
		private static DataTemplate BuildImageDataTemplateWithMultiBinding(IMultiValueConverter fieldConverter, double? maxHeight, double? maxWidth)
		{
			var dataTemplate = new DataTemplate();

			var imageFactory = new FrameworkElementFactory(typeof(Image));
			var multiBinding = new MultiBinding { Converter = fieldConverter };
			var selfBinding = new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.Self) };
			var dataRowBinding = new Binding { Path = new PropertyPath("Row.ItemArray") };

			multiBinding.Bindings.Add(selfBinding);
			multiBinding.Bindings.Add(new Binding());
			multiBinding.Bindings.Add(dataRowBinding);

			imageFactory.SetBinding(Image.SourceProperty, multiBinding);

			if (maxHeight.HasValue)
			{
				imageFactory.SetValue(FrameworkElement.MaxHeightProperty, maxHeight.Value);
			}
			if (maxWidth.HasValue)
			{
				imageFactory.SetValue(FrameworkElement.MaxWidthProperty, maxWidth.Value);
			}

			dataTemplate.VisualTree = imageFactory;

			return dataTemplate;
		}

		private static void ApplyBooleanDataTemplate(Field field)
		{
			if (field == null)
			{
				throw new ArgumentNullException("field");
			}

			// Printing shows the boolean as text while the grid shows it as a 16 by 16 image.
			field.PrintValueConverter = new BooleanToTextConverter(field.Name);

			var booleanConverter = new BooleanToImageConverter(field.Name);

			DataTemplate dataTemplate = BuildImageDataTemplate(booleanConverter, 16.0, 16.0);

			field.DataTemplate = dataTemplate;
		}

		/// <summary>
		/// Builds the image data template.
		/// </summary>
		/// <param name="fieldConverter">The field converter.</param>
		/// <param name="maxHeight">Height of the max.</param>
		/// <param name="maxWidth">Width of the max.</param>
		/// <returns></returns>
		private static DataTemplate BuildImageDataTemplate(IValueConverter fieldConverter, double? maxHeight, double? maxWidth)
		{
			var dataTemplate = new DataTemplate();

			var imageFactory = new FrameworkElementFactory(typeof(Image));
			// A pathless single binding passes the whole row item to the converter, which selects
			// the column by field name.
			var binding = new Binding { Converter = fieldConverter };
			imageFactory.SetBinding(Image.SourceProperty, binding);

			if (maxHeight.HasValue)
			{
				imageFactory.SetValue(FrameworkElement.MaxHeightProperty, maxHeight.Value);
			}
			if (maxWidth.HasValue)
			{
				imageFactory.SetValue(FrameworkElement.MaxWidthProperty, maxWidth.Value);
			}

			dataTemplate.VisualTree = imageFactory;

			return dataTemplate;
		}
		#endregion
	}
}
