/*
 * Unit tests of shared library pieces, each building its own objects with no network:
 * DictionaryCache expiry and its size limit, the attribute scan that gives each class a logger
 * named after it, and unit quantities converting between units and surviving a JSON round trip.
 */
using System;
using System.Threading;
using Autofac;
using DorriNo.Common.Autofac;
using DorriNo.Common.Cache;
using DorriNo.Common.Token;
using DorriNo.Common.Types;
using log4net;
using Newtonsoft.Json;
using Xunit;

namespace Common.Tests
{
    public class CommonTests
    {
        [Fact]
        public void DictionaryCacheEntriesExpire()
        {
            // With a default lifetime of 100 ms, an entry added without a lifetime expires during
            // the 300 ms sleep, while one added with an explicit null lifetime is kept.
            var cache = new DictionaryCache(TimeSpan.FromMilliseconds(100), 0);
            cache.Add("default", 1);
            cache.Add("forever", 2, null);
            Assert.Equal(1, cache.Get<int>("default"));

            Thread.Sleep(300);

            Assert.False(cache.ContainsKey("default"));
            Assert.Equal(2, cache.Get("forever"));
        }

        [Fact]
        public void DictionaryCacheDropsTheOldestEntryWhenFull()
        {
            // With a limit of two entries, adding c drops a, the oldest one.
            var cache = new DictionaryCache(2);
            cache.Add("a", 1);
            cache.Add("b", 2);
            cache.Add("c", 3);

            Assert.Null(cache.Get("a"));
            Assert.Equal(3, cache.Get("c"));
        }

        public class NeedsLog
        {
            public NeedsLog(ILog log) { Log = log; }
            public ILog Log { get; }
        }

        [Fact]
        public void AttributeScanRegistersTheLoggerForEveryClassAskingForIt()
        {
            var builder = new ContainerBuilder();
            builder.RegisterAllAttributedTypes(new[] { typeof(UserContext).Assembly });
            builder.RegisterType<NeedsLog>();

            using (var container = builder.Build())
            {
                // The injected logger is named after the full name of the class that receives it.
                Assert.Equal(typeof(NeedsLog).FullName, container.Resolve<NeedsLog>().Log.Logger.Name);
            }
        }

        [Fact]
        public void QuantitiesConvertBetweenUnitsAndKeepTheirValueOverJson()
        {
            // 25 millimetres is 0.025 in the base unit, and 30 kilo is 30000. The third argument
            // of each Assert.Equal is the number of decimal places compared.
            var height = ((double?)25).As(Distance.EUnit.Milli);
            var potential = Scalar<Potential, Potential.EUnit>.FromString("30", Potential.EUnit.Kilo);

            Assert.Equal(0.025, height.In(Distance.EUnit.Base), 12);
            Assert.Equal(30000, potential.In(Potential.EUnit.Base), 9);
            Assert.Null(((double?)null).As(Current.EUnit.Milli));
            // Serialized and read back, the distance is still 25 millimetres.
            Assert.Equal(25, JsonConvert.DeserializeObject<Distance>(JsonConvert.SerializeObject(height)).In(Distance.EUnit.Milli), 9);
        }
    }
}
