using System;
using Castle.Core;
using Dapper;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using Xunit;

namespace RelationshipDepict.Tests
{
    public class InfrastructureTests
    {
        [Fact]
        public void ContainerStartsStartablesWithTheirDependenciesAndKeepsLifestyles()
        {
            // The program's assembly too, so other tests find its components whichever runs first.
            Container.Init(typeof(Container).Assembly, typeof(InfrastructureTests).Assembly);

            // The startable is declared before its dependency and is still started, with it.
            Assert.NotNull(ProbeStartable.StartedWith);
            var first = Container.Resolve<IProbeWorker>();
            var second = Container.Resolve<IProbeWorker>();
            // No lifestyle given: a new instance per resolve, but one instance of a startable and of
            // an IocComponentType.Singletion component. A component is also found by its class.
            Assert.NotSame(first, second);
            Assert.Same(first.Service, second.Service);
            Assert.Same(ProbeStartable.StartedWith, first.Service);
            Assert.Same(first.Startable, second.Startable);
            Assert.Same(ProbeStartable.StartedWith, first.Startable.Service);
        }

        [Fact]
        public void TransactionUndoesEveryStatementOnFailureAndKeepsThemOnSuccess()
        {
            var db = new SqlDapperUtil("Mysql");
            db.ExecuteCommand("CREATE TABLE IF NOT EXISTS t_infra_txtest (Id varchar(36) NOT NULL PRIMARY KEY)");
            string first = Guid.NewGuid().ToString(), second = Guid.NewGuid().ToString();
            Func<int> count = () => db.GetValue<int>("select count(*) from t_infra_txtest where Id in (@First, @Second)", new { First = first, Second = second });
            try
            {
                // Statements through ExecuteCommand and through a connection of GetDbConnection
                // (as MysqlDb.Add writes) share the transaction.
                Assert.Throws<InvalidOperationException>(() => db.BeginTransaction<bool>(cnt =>
                {
                    db.ExecuteCommand("insert into t_infra_txtest (Id) values (@Id)", new SqlParam<string>(first));
                    using (var conn = db.GetDbConnection())
                    {
                        conn.Execute("insert into t_infra_txtest (Id) values (@Id)", new SqlParam<string>(second));
                    }
                    throw new InvalidOperationException("fail");
                }));
                Assert.Equal(0, count());

                Assert.True(db.BeginTransaction(cnt =>
                {
                    db.ExecuteCommand("insert into t_infra_txtest (Id) values (@Id)", new SqlParam<string>(first));
                    using (var conn = db.GetDbConnection())
                    {
                        conn.Execute("insert into t_infra_txtest (Id) values (@Id)", new SqlParam<string>(second));
                    }
                    return true;
                }));
                Assert.Equal(2, count());
            }
            finally
            {
                db.ExecuteCommand("DROP TABLE IF EXISTS t_infra_txtest");
            }
        }
    }

    [IocRegister(typeof(IStartable), IocComponentType.Startable)]
    public class ProbeStartable : IStartable
    {
        public static IProbeService StartedWith;

        public ProbeStartable(IProbeService service)
        {
            Service = service;
        }

        public IProbeService Service { get; }

        public void Start()
        {
            StartedWith = Service;
        }

        public void Stop()
        {
        }
    }

    public interface IProbeService
    {
    }

    [IocRegister(typeof(IProbeService), IocComponentType.Singletion)]
    public class ProbeService : IProbeService
    {
    }

    public interface IProbeWorker
    {
        IProbeService Service { get; }

        ProbeStartable Startable { get; }
    }

    [IocRegister(typeof(IProbeWorker))]
    public class ProbeWorker : IProbeWorker
    {
        public ProbeWorker(IProbeService service, ProbeStartable startable)
        {
            Service = service;
            Startable = startable;
        }

        public IProbeService Service { get; }

        public ProbeStartable Startable { get; }
    }
}
