/*
 * Service contract for file records: the standard create, get, update, delete and filtered list,
 * plus storing an uploaded stream, reading a record with its bytes, and Id lookups.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Application.Services;
using Volo.Abp.Content;

namespace gardenor.lims.filemanagement.Files;

public interface IFilesAppService : ICrudAppService<FilesDto, Guid, GetFilesListDto, CreateUpdateFilesDto>
{
    Task<FileUploadDto> Upload(IRemoteStreamContent streamContent);
    Task<Tuple<FilesDto, byte[]>> DownloadFile(Guid id);
    Task<Dictionary<Guid, string>> GetFilesContentTypeAsync(Guid[] ids);
    Task<string> GetFilePathAsync(Guid id);
}
