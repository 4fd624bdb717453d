using Xunit;

// Os testes mexem no estado estático de Global e na porta 8282: nenhum roda em paralelo.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
