/*
 * Two-way AutoMapper maps between FilesEntity and both its read DTO and its create/update DTO.
 */
using AutoMapper;
using gardenor.lims.filemanagement.Files;

namespace gardenor.lims.filemanagement;

public class filemanagementApplicationAutoMapperProfile : Profile
{
    public filemanagementApplicationAutoMapperProfile()
    {
        CreateMap<FilesEntity, FilesDto>().ReverseMap();
        CreateMap<FilesEntity, CreateUpdateFilesDto>().ReverseMap();
    }
}
