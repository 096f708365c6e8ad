/*
 * Empty class with no members, so only its type can be used.
 */
namespace gardenor.lims.filemanagement.Localization;

public class filemanagementResource
{
}
