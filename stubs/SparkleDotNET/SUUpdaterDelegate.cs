// Stand-in for SparkleDotNET's SUUpdaterDelegate and SUVersionComparison: what the updater asks and
// tells its delegate during an update check. A null answer makes the updater use its own rule.
namespace SparkleDotNET
{
    public interface SUUpdaterDelegate
    {
        SUVersionComparison VersionComparatorForUpdater(SUUpdater updater);
        SUAppcastItem BestValidUpdateInAppcastForUpdater(SUAppcast appcast, SUUpdater updater);
        void UpdaterDidFinishLoadingAppcast(SUUpdater updater, SUAppcast appcast);
        bool UpdaterDidFindValidUpdate(SUUpdater updater, SUAppcastItem item);
        void UpdaterDidNotFindUpdate(SUUpdater updater);
    }

    public interface SUVersionComparison
    {
        /// <summary>Below 0 when a is older than b, 0 when equal, above 0 when newer.</summary>
        int CompareVersionToVersion(string a, string b);
    }
}
