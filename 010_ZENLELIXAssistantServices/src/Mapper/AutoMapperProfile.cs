/*
 * Configures AutoMapper conversions from the products API models to the assistant's entities.
 * Members not named here map by AutoMapper's name matching. The catalog's level location text
 * becomes a CommonLevelFileLocation through LevelTextLocationResolver, which turns unknown text
 * into NotSet.
 */
using AutoMapper;
using ZENLELIX.Assistant.Entities;
using ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient.Entities;

namespace ZENLELIX.Assistant.Services.Mapper;

internal class AutoMapperProfile : Profile
{
    public AutoMapperProfile()
    {
	    CreateMap<ZenlelixProductsApiModel, ProductOwnerPermissions>()
			.ForMember(target => target.CanDownload,
				m => m.MapFrom(source => source.DownloadPermission));

	    // Permissions is mapped from the whole source object, so it goes through the
	    // ZenlelixProductsApiModel to ProductOwnerPermissions map above.
	    CreateMap<ZenlelixProductsApiModel, ProductsOwner>()
		    .ForMember(target => target.Permissions, m
			    => m.MapFrom(source => source));

        // The resolved location has the type that ProductLevelPathService.GetCommonLevelFilePath
        // takes when choosing where the common Level.txt lives.
        CreateMap<ZenlelixProductApiModel, Product>()
            .ForMember(target => target.AvailableProductLevels, m
                => m.MapFrom(source => source.AvailableProductLevels))
            .ForMember(target => target.CommonLevelTextLocation, m
                => m.MapFrom<LevelTextLocationResolver>());

        // Levels and licence types both map from KeyName; each copies Key and puts Name into
        // Description.
        CreateMap<KeyName, ProductLevel>()
            .ForMember(target => target.Key, m
                => m.MapFrom(source => source.Key))
            .ForMember(target => target.Description, m
                => m.MapFrom(source => source.Name));

        CreateMap<KeyName, ProductLicenseType>()
            .ForMember(target => target.Key, m
                => m.MapFrom(source => source.Key))
            .ForMember(target => target.Description, m
                => m.MapFrom(source => source.Name));
    }
}

/// <summary>
/// Its only state is a static read-only table, so one instance can serve any number of mappings.
/// </summary>
public class LevelTextLocationResolver : IValueResolver<ZenlelixProductApiModel, Product, CommonLevelFileLocation>
{
	/// <summary>
	/// Keys must match the catalog text exactly, since the default comparer is case-sensitive; for
	/// example "program data folder" resolves to NotSet.
	/// </summary>
	private static readonly Dictionary<string, CommonLevelFileLocation> _levelTextLocationApiData = new()
	{
		{ "Application Folder", CommonLevelFileLocation.ApplicationFolder },
		{ "Program Data Folder", CommonLevelFileLocation.ProgramDataFolder }
	};

	public CommonLevelFileLocation Resolve(ZenlelixProductApiModel source, Product destination,
		CommonLevelFileLocation destMember, ResolutionContext context)
	{
		// A missing source or location text, or text not in the table, gives NotSet, which
		// later produces an empty common level file path.
		if (source?.LevelTextLocation == null)
		{
			return CommonLevelFileLocation.NotSet;
		}

		var hasMapping = _levelTextLocationApiData.TryGetValue(source.LevelTextLocation, out var value);

		if (!hasMapping)
		{
			return CommonLevelFileLocation.NotSet;
		}

		return value;
	}
}
