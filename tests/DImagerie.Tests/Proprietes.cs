// Les tests partagent le tas natif et l'écran : ils passent l'un après l'autre.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
