// Stand-in for the ABP packages not served here: the members this module calls.
using System.Collections.Concurrent;
using AutoMapper;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.Application.Services;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Guids;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.Application.Dtos
{
    public abstract class EntityDto<TKey>
    {
        public TKey Id { get; set; }
    }
}

namespace Volo.Abp.Domain.Entities
{
    public class EntityNotFoundException(Type entityType, object id) : AbpException($"{entityType.Name} {id} not found");

    public abstract class AuditedAggregateRoot<TKey>
    {
        public TKey Id { get; set; }
        /// <summary>
        /// In this stub this is set from the local clock when the object is built; ABP sets it when
        /// the entity is inserted.
        /// </summary>
        public DateTime CreationTime { get; set; } = DateTime.Now;
    }
}

namespace Volo.Abp.Domain.Repositories
{
    public interface IRepository<TEntity, TKey>
    {
        Task<IQueryable<TEntity>> GetQueryableAsync();
        Task<TEntity> GetAsync(TKey id);
        Task<TEntity> InsertAsync(TEntity entity);
        Task DeleteAsync(TKey id);
    }

    public class InMemoryRepository<TEntity, TKey> : ConcurrentDictionary<TKey, TEntity>, IRepository<TEntity, TKey>
        where TEntity : AuditedAggregateRoot<TKey>
    {
        public Task<IQueryable<TEntity>> GetQueryableAsync() => Task.FromResult(Values.AsQueryable());
        public Task<TEntity> InsertAsync(TEntity entity) => Task.FromResult(this[entity.Id] = entity);
        public Task DeleteAsync(TKey id) => Task.FromResult(TryRemove(id, out _));

        public Task<TEntity> GetAsync(TKey id) => TryGetValue(id, out var entity)
            ? Task.FromResult(entity) : throw new EntityNotFoundException(typeof(TEntity), id);
    }
}

namespace Volo.Abp.Guids
{
    public interface IGuidGenerator
    {
        Guid Create();
    }

    public class SimpleGuidGenerator : IGuidGenerator, ISingletonDependency
    {
        public Guid Create() => Guid.NewGuid();
    }
}

namespace Volo.Abp.MultiTenancy
{
    public interface ICurrentTenant
    {
        Guid? Id { get; }
        IDisposable Change(Guid? id);
    }

    public class CurrentTenant : ICurrentTenant, ISingletonDependency
    {
        private static readonly AsyncLocal<Guid?> Current = new();
        public Guid? Id => Current.Value;

        public IDisposable Change(Guid? id)
        {
            var parent = Id;
            Current.Value = id;
            return new DisposeAction(() => Current.Value = parent);
        }
    }

    public record TenantConfiguration(Guid Id, string Name);

    public interface ITenantStore
    {
        Task<TenantConfiguration> FindAsync(Guid id);
    }

    public class DefaultTenantStore(IConfiguration configuration) : ITenantStore, ITransientDependency
    {
        public Task<TenantConfiguration> FindAsync(Guid id) => Task.FromResult(
            configuration.GetSection("Tenants").Get<TenantConfiguration[]>()?.FirstOrDefault(t => t.Id == id));
    }
}

namespace Volo.Abp.AutoMapper
{
    public class AbpAutoMapperOptions
    {
        internal List<Type> Modules { get; } = new();

        // Runs when the mapper is built at startup.
        public void AddMaps<TModule>(bool validate = false)
        {
            Modules.Add(typeof(TModule));
            if (validate) new MapperConfiguration(c => c.AddMaps(typeof(TModule))).AssertConfigurationIsValid();
        }
    }

    public static class AbpAutoMapperServiceCollectionExtensions
    {
        // One mapper, from every module's maps, serves all contexts.
        public static IServiceCollection AddAutoMapperObjectMapper<TContext>(this IServiceCollection services) =>
            services.AddSingleton(sp => new MapperConfiguration(
                c => c.AddMaps(sp.GetRequiredService<IOptions<AbpAutoMapperOptions>>().Value.Modules)).CreateMapper());
    }

    public class AbpAutoMapperModule : AbpModule
    {
        public override void OnApplicationInitialization(ApplicationInitializationContext context) =>
            context.ServiceProvider.GetService<IMapper>();
    }
}

namespace Volo.Abp.Application
{
    public class AbpDddApplicationModule : AbpModule
    {
        // Sets LazyServiceProvider, as Autofac's property injection does in ABP.
        public override void PostConfigureServices(ServiceConfigurationContext context)
        {
            // Every repository resolves to one in-memory store per entity type that lasts as long
            // as the container; ABP gets repositories from a database provider module instead.
            var services = context.Services.AddSingleton(typeof(IRepository<,>), typeof(InMemoryRepository<,>));
            for (var i = 0; i < services.Count; i++)
            {
                var type = services[i].ImplementationType;
                if (type?.IsSubclassOf(typeof(ApplicationService)) != true) continue;
                services[i] = ServiceDescriptor.Describe(services[i].ServiceType, sp =>
                {
                    var service = (ApplicationService)ActivatorUtilities.CreateInstance(sp, type);
                    service.LazyServiceProvider = sp.GetRequiredService<IAbpLazyServiceProvider>();
                    return service;
                }, services[i].Lifetime);
            }
        }
    }
}

namespace Volo.Abp.Application.Services
{
    public abstract class ApplicationService : ITransientDependency
    {
        public IAbpLazyServiceProvider LazyServiceProvider { get; set; }
        protected Type LocalizationResource { get; set; }
        /// <summary>
        /// Nothing reads this or LocalizationResource in this stub, and ObjectMapper always returns
        /// the one shared AutoMapper IMapper, whereas ABP's IObjectMapper uses the context.
        /// </summary>
        protected Type ObjectMapperContext { get; set; }
        protected ICurrentTenant CurrentTenant => LazyServiceProvider.LazyGetRequiredService<ICurrentTenant>();
        protected IGuidGenerator GuidGenerator => LazyServiceProvider.LazyGetRequiredService<IGuidGenerator>();
        protected IMapper ObjectMapper => LazyServiceProvider.LazyGetRequiredService<IMapper>();
    }

    public interface ICrudAppService<TEntityDto, TKey, TGetListInput, TCreateInput>
    {
        Task<TEntityDto> GetAsync(TKey id);
        Task<List<TEntityDto>> GetListAsync(TGetListInput input);
        Task<TEntityDto> CreateAsync(TCreateInput input);
        Task<TEntityDto> UpdateAsync(TKey id, TCreateInput input);
        Task DeleteAsync(TKey id);
    }

    public abstract class CrudAppService<TEntity, TEntityDto, TKey, TGetListInput, TCreateInput>(IRepository<TEntity, TKey> repository)
        : ApplicationService, ICrudAppService<TEntityDto, TKey, TGetListInput, TCreateInput>
    {
        protected virtual Task<IQueryable<TEntity>> CreateFilteredQueryAsync(TGetListInput input) => repository.GetQueryableAsync();

        public async Task<TEntityDto> GetAsync(TKey id) => ObjectMapper.Map<TEntityDto>(await repository.GetAsync(id));

        /// <summary>
        /// Returns every filtered row as a plain list, without the paging, sorting and total count
        /// of ABP's PagedResultDto.
        /// </summary>
        public async Task<List<TEntityDto>> GetListAsync(TGetListInput input) =>
            ObjectMapper.Map<List<TEntityDto>>((await CreateFilteredQueryAsync(input)).ToList());

        public async Task<TEntityDto> CreateAsync(TCreateInput input)
        {
            var entity = ObjectMapper.Map<TEntity>(input);
            (entity as AuditedAggregateRoot<Guid>)?.Id = GuidGenerator.Create();
            return ObjectMapper.Map<TEntityDto>(await repository.InsertAsync(entity));
        }

        /// <summary>
        /// Maps onto the stored object in place and never calls a repository update, which ABP
        /// does.
        /// </summary>
        public async Task<TEntityDto> UpdateAsync(TKey id, TCreateInput input) =>
            ObjectMapper.Map<TEntityDto>(ObjectMapper.Map(input, await repository.GetAsync(id)));

        public Task DeleteAsync(TKey id) => repository.DeleteAsync(id);
    }
}
