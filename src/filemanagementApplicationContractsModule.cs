/*
 * ABP module class with no overrides, so it configures no services itself.
 */
using Volo.Abp.Modularity;

namespace gardenor.lims.filemanagement;

public class filemanagementApplicationContractsModule : AbpModule
{
}
