/*
 * Builds a web host that keeps the library's data in a PostgreSQL SampleDbContext, sends and
 * consumes RabbitMQ events through four hosted workers, and serves the controllers with JWT
 * authentication and Swagger. Services and event registrations come first. The database is then
 * created. The middleware pipeline is set up last.
 */
using Microsoft.EntityFrameworkCore;
using SampleService;
using SharedKernel.ActivityTracker.Broker.BackgroudServices;
using SharedKernel.ActivityTracker.Broker.DependencyInjection;
using SharedKernel.ActivityTracker.Broker.Settings;
using SharedKernel.ActivityTracker.Dtos.Handler;
using SharedKernel.Api;
using SharedKernel.Api.Swagger;
using SharedKernel.Attributes;
using SharedKernel.Broker;
using SharedKernel.Broker.BackgroudServices;
using SharedKernel.Broker.Interfaces;
using SharedKernel.Broker.Settings;
using SharedKernel.Common.DependencyInjection;
using SharedKernel.Data.DI;
using SharedKernel.Data.Interfaces;
using SharedKernel.Request;
using SharedKernel.Token.Interfaces;
using SharedKernel.Token.Services;

var builder = WebApplication.CreateBuilder(args);
var services = builder.Services;

services.AddDbContext<SampleDbContext>(options => options.UseNpgsql(builder.Configuration.GetConnectionString("Sample")));
// The library asks for IDbContext. This maps it to the scoped SampleDbContext, so both resolve to
// the same instance within a scope.
services.AddScoped<IDbContext>(provider => provider.GetRequiredService<SampleDbContext>());

services.InjectRalnotiaSharedKernelCommonServices();
services.InjectRalnotiaSharedKernelDataServices();
services.InjectRalnotiaSharedKernelActivityBrokerServices();
services.AddTransient<IMessageProducer, RabbitMQProducer>();
services.AddTransient<IMessageManagerProducer, RabbitMQManagerProducer>();
services.AddScoped<IClientRequestService, ClientRequestService>();
services.AddScoped<ITokenService, TokenService>();
// Controller bases apply this filter through ServiceFilter, which resolves it from DI, so it must
// be registered here.
services.AddScoped<ValidateModelStateAttribute>();
services.Configure<ActiviySetting>(builder.Configuration.GetSection(nameof(ActiviySetting)));
services.Configure<BrokerSetting>(builder.Configuration.GetSection(nameof(BrokerSetting)));
services.Configure<EventBusSetting>(builder.Configuration.GetSection(nameof(EventBusSetting)));

services.AddControllers();
services.AddJwtAuthentication(builder.Configuration);
services.SwaggerConfiguration();
services.AddSwaggerAuthentication();
services.AddSwaggerGen(options => options.SchemaFilter<EnumSchemaFilter>());

// The tracker's event is registered with its handler for EventWorker to run.
EventServices.Add<UserActivityTrackedEvent, UserActivityTrackedHandler>(services);
// AddSender takes no service collection and records only the acknowledgement entry;
// EventManagerWorker creates its EventManagerHandler itself.
EventManagerServices.AddSender<SampleEvent>();
// AddConsumer also registers the handler in DI, because EventManagerWorker resolves consumer
// handlers from the scope and drops the message when none is found.
EventManagerServices.AddConsumer<SampleEvent, SampleEventHandler>(services);
// These static registrations must be made before app.Run, because EventManagerWorker binds its
// queue to EventManagerServices.Events when it is constructed.
services.AddHostedService<EventWorker>();
services.AddHostedService<EventManagerWorker>();
services.AddHostedService<BrokerPlayActivityService>();
services.AddHostedService<BrokerSenderService>();

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    // EnsureCreated builds the schema from the model only when the database does not yet exist; it
    // does not alter an existing one.
    scope.ServiceProvider.GetRequiredService<SampleDbContext>().Database.EnsureCreated();
}

app.UseSwagger();
app.UseSwaggerUI(options => options.SwaggerEndpoint("/swagger/v1/swagger.json", "v1"));
// Authentication must come before authorization, so that [Authorize] sees the user the token
// established.
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();

app.Run();
