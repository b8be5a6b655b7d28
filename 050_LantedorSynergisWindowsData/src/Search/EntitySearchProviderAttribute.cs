using System;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Windows.Data.Search
{
	/// <summary>
	/// Decorates a class as a search provider.
	/// </summary>
	public sealed class EntitySearchProviderAttribute : Attribute
	{
		/// <summary>
		/// Gets the supported entity types for the search.
		/// </summary>
		public IEntityTypeCollection EntityTypes { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySearchProviderAttribute" /> class.
		/// </summary>
		/// <param name="entityTypes">The list of supported entity types.</param>
		public EntitySearchProviderAttribute(params EntityType[] entityTypes)
		{
			// Entity types are passed as attribute arguments, for example
			// [EntitySearchProvider(EntityType.Task)], and wrapped in a collection.
			EntityTypes = new EntityTypeCollection(entityTypes);
		}
	}
}
