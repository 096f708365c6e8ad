/*
 * ABP module with nothing overridden; it registers and configures nothing of its own.
 */
using Volo.Abp.Modularity;

namespace gardenor.lims.filemanagement;

public class filemanagementDomainModule : AbpModule
{
}
