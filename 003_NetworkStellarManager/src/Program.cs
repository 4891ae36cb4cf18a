/*
 * Starts an ASP.NET Core web app that can run as a Windows service. It registers the credential
 * repositories and service for injection, loads the JSON configuration from the application folder
 * and maps attribute-routed controllers.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using NetworkStellarManager.Interfaces;
using NetworkStellarManager.Repositories;
using NetworkStellarManager.Services;

class Program
{
    static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);

        // Add services to the container.

        builder.Services.AddControllers();
        builder.Services.AddEndpointsApiExplorer();
        builder.Services.AddSwaggerGen();
        // Transient registrations create a new instance on each resolution, so
        // CredentialsRepository copies configuration values again in its constructor every time.
        builder.Services.AddTransient<ICredentialsRepository, CredentialsRepository>();
        builder.Services.AddTransient<IVAD10Repository, VAD10Repository>();
        builder.Services.AddTransient<ICredentialsService, CredentialsService>();

        builder.Host.UseWindowsService();
        // Makes the working directory the application folder, whatever directory the process was
        // started from. The relative paths appsettings.json and NetworkStellarManager.dll used in
        // CredentialsService resolve there because of this.
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        // The base file is required. The environment-specific file is added later, so its keys
        // override the base ones.
        builder.Configuration.SetBasePath(AppContext.BaseDirectory).AddJsonFile("appsettings.json", optional: false, reloadOnChange: true).AddJsonFile($"appsettings.{builder.Environment.EnvironmentName}.json", optional: true, reloadOnChange: true);


        var app = builder.Build();

        // Configure the HTTP request pipeline.
        if (app.Environment.IsDevelopment())
        {
            app.UseSwagger();
            app.UseSwaggerUI();
        }

        app.UseHttpsRedirection();

        app.UseAuthorization();

        app.MapControllers();

        app.Run();
    }
}
