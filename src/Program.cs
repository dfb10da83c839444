/*
 * Entry point that hands the DependencyFactory singleton to the shared service host and awaits its
 * run.
 */
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.Libs.MicroserviceBase;
using System.Threading.Tasks;

namespace Braroro.Elvovia.TC.Omnia.HereAdapter
{
    public static class Program
    {
        public static async Task Main() => await ServiceProgram.Main(DependencyFactory.Instance);
    }
}
