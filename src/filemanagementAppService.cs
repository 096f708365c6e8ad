/*
 * Abstract base for this module's application services; it points localization at
 * filemanagementResource and object mapping at this module's mapper context.
 */
using gardenor.lims.filemanagement.Localization;
using Volo.Abp.Application.Services;

namespace gardenor.lims.filemanagement;

/* Inherit your application services from this class.
 */
public abstract class filemanagementAppService : ApplicationService
{
    protected filemanagementAppService()
    {
        LocalizationResource = typeof(filemanagementResource);
        ObjectMapperContext = typeof(filemanagementApplicationModule);
    }
}
