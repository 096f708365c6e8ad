/*
 * Application module setup: it registers this module's own AutoMapper object mapper and adds every
 * profile in its assembly with validation, so unmapped destination members are reported as
 * configuration errors.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application;
using Volo.Abp.AutoMapper;
using Volo.Abp.Modularity;

namespace gardenor.lims.filemanagement;

/// <summary>
/// ABP initializes these modules before this one.
/// </summary>
[DependsOn(
    typeof(shared.sharedApplicationModule),
    typeof(filemanagementDomainModule),
    typeof(filemanagementApplicationContractsModule),
    typeof(AbpDddApplicationModule),
    typeof(AbpAutoMapperModule)
    )]
public class filemanagementApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddAutoMapperObjectMapper<filemanagementApplicationModule>();
        Configure<AbpAutoMapperOptions>(options =>
        {
            options.AddMaps<filemanagementApplicationModule>(validate: true);
        });
    }
}
