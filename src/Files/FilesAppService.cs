/*
 * Serves stored file records: the inherited CRUD operations over FilesEntity, filtering by
 * creation date, ids, description and code, saving uploaded streams under ./Uploads (in a
 * subfolder named after the current tenant when there is one), and returning a record's bytes,
 * content type or path. Upload writes the blob and returns its path but creates no record.
 * DownloadFile and GetFilePathAsync later read the FilePath stored on a record, and DownloadFile
 * first checks that this path resolves inside ./Uploads.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Content;
using Volo.Abp.MultiTenancy;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.filemanagement.Files;

    /// <summary>
    /// Files application service
    /// Note: this module creates tenant folders in the shared uploads folder if they do not already exist.
    /// </summary>
    public class FilesAppService : CrudAppService<FilesEntity, FilesDto, Guid, GetFilesListDto, CreateUpdateFilesDto>, IFilesAppService
    {
        public FilesAppService(
            IRepository<FilesEntity, Guid> repository
            ) : base(repository) { }

        /// <summary>
        /// get filtered query
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        protected override async Task<IQueryable<FilesEntity>> CreateFilteredQueryAsync(GetFilesListDto input)
        {
            // Each filter is added only when its input is set, and both date bounds are inclusive.
            // Text filters compare lowercased, trimmed values by substring, so a Code filter of "
            // ab " matches a stored "XABY".
            return (await base.CreateFilteredQueryAsync(input).ConfigureAwait(false))
                .WhereIf(input.DatetimeFrom.HasValue, x => x.CreationTime >= input.DatetimeFrom)
                .WhereIf(input.DatetimeTo.HasValue, x => x.CreationTime <= input.DatetimeTo)
                .WhereIf(input.Ids != null && input.Ids.Length > 0, x => input.Ids.Contains(x.Id))
                .WhereIf(!string.IsNullOrWhiteSpace(input.Description), x => x.Description.ToLower().Trim().Contains(input.Description.ToLower().Trim()))
                .WhereIf(!string.IsNullOrWhiteSpace(input.Code), x => x.Code.ToLower().Trim().Contains(input.Code.ToLower().Trim()));
        }

        public async Task<FileUploadDto> Upload(IRemoteStreamContent streamContent)
        {
            // Stays empty for the host, so host uploads land directly in ./Uploads.
            string tenantPath = string.Empty;
            if (CurrentTenant.Id != null)
            {
                var tenantStore = LazyServiceProvider.LazyGetService<ITenantStore>();
                var tenantModel = await tenantStore.FindAsync(CurrentTenant.Id.Value).ConfigureAwait(false);
                // The tenant's name, not its id, becomes the subfolder: a tenant named "Acme"
                // gives ./Uploads/Acme.
                tenantPath = "/" + tenantModel.Name;
                if (!Directory.Exists($"./Uploads{tenantPath}"))
                {
                    Directory.CreateDirectory($"./Uploads{tenantPath}");
                }
            }
            // A new GUID per upload gives each blob its own name on disk, while the client's
            // original name is only echoed back in the result.
            var filename = $"./Uploads{tenantPath}/{GuidGenerator.Create()}.blob";
            using (var fs = new FileStream(filename, FileMode.Create))
            {
                // The incoming stream is copied into the file as it arrives, not collected in
                // memory first.
                await streamContent.GetStream().CopyToAsync(fs).ConfigureAwait(false);
                await fs.FlushAsync().ConfigureAwait(false);
            }
            // Result is true only if the file exists after writing, and FileName is the relative
            // path including any tenant folder.
            return new FileUploadDto
            {
                Result = File.Exists(filename),
                FileName = filename,
                OriginalName = streamContent.FileName,
                ContentType = streamContent.ContentType
            };
        }

        public async Task<Tuple<FilesDto, byte[]>> DownloadFile(Guid id)
        {
            var file = await GetAsync(id).ConfigureAwait(false);
            // A record whose FilePath resolves outside ./Uploads is reported as not found, so no
            // file elsewhere on disk is read.
            if (!IsInUploadsFolder(file.FilePath))
            {
                throw new EntityNotFoundException(typeof(FilesEntity), id);
            }
            // The whole file is read into memory and returned together with its DTO.
            return new Tuple<FilesDto, byte[]>(file, File.ReadAllBytes(file.FilePath));
        }

        private static bool IsInUploadsFolder(string path)
        {
            if (string.IsNullOrEmpty(path)) return false;
            // The trailing separator keeps a sibling such as ./UploadsOld/x from passing the
            // prefix test. Both paths resolve against the current working directory, as the
            // ./Uploads paths in Upload do, and the ordinal comparison is case-sensitive.
            var basePath = Path.GetFullPath("./Uploads") + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(basePath, StringComparison.Ordinal);
        }

        /// <summary>
        /// get downloaded file content type
        /// </summary>
        /// <param name="ids">ids</param>
        /// <returns>File ContentType</returns>
        public async Task<Dictionary<Guid, string>> GetFilesContentTypeAsync(Guid[] ids)
        {
            var dictionaryResult = new Dictionary<Guid, string>();
            // An empty array returns an empty dictionary without touching the repository.
            if (ids.Count() == 0) return dictionaryResult;
            // Reuses the list filter with only Ids set, so ids that have no record are simply
            // absent from the result.
            var files = (await CreateFilteredQueryAsync(new GetFilesListDto { Ids = ids }).ConfigureAwait(false)).ToList();
            foreach (var file in files)
            {
                dictionaryResult.Add(file.Id, file.ContentType);
            }
            return dictionaryResult;
        }

        public async Task<string> GetFilePathAsync(Guid id)
        {
            // Goes through the CRUD GetAsync, so an unknown id fails the same way a plain get
            // does.
            var entityDto = await this.GetAsync(id).ConfigureAwait(false);
            return entityDto.FilePath;
        }
    }
