/*
 * Checks that built structures come back from a save within one run. Each test loads IslandScene
 * with a paused scene builder and sets up the build world through BuildWorld. It then places
 * foundations, saves only the BuiltStructures part without writing a file, reloads the scene and
 * loads that save back. The first test expects two separately placed foundations of different
 * styles to return as one building, after a preview was opened and cancelled. The second expects
 * an added decoration entry with an unknown construct name not to stop the foundations from
 * loading.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.BuildingJobs
{
    public class BuildBookkeepingTests : EngineTest
    {
        [Fact]
        public void SavedNeighbourFoundationsLoadBackMergedIntoOneBuildingAfterAPreview()
        {
            Engine.SceneBuilder = scene => Scenes.Pause();
            SceneManager.LoadScene("IslandScene");
            Engine.Step(0.05f);
            BuildWorld.Make(20);
            ConstructionPreviewer previewer = BuildWorld.MakePreviewer();
            // The preview is opened and cancelled before the save exists, so the later load runs
            // on a previewer that has been used once.
            previewer.ActivatePreview(BuildWorld.FoundationPrefab, BuildWorld.FoundationPrefab.styleLibrary.styles[0]);
            previewer.CancelBuild(false);
            SaveManager.CreateNewSave(0, "Builders");
            // The file index is the last entry, the save just created.
            int file = SaveManager.saveFiles.Count - 1;
            BuildWorld.Place(new Vector3(0, 0.7f, 0));
            Foundation stone = BuildWorld.Place(new Vector3(3, 0.7f, 0));
            // The second piece gets style 1, so the reloaded building must hold one construct of
            // each of the first two styles.
            stone.SetStyle(stone.styleLibrary.styles[1]);
            SaveManager.Save(SaveLoadMask.BuiltStructures, writeToFile: false);

            SceneManager.LoadScene("IslandScene");
            Engine.Step(0.05f);
            // The log is cleared after the reload, so the exception check at the end covers only
            // the load.
            Engine.Log.Clear();
            // The fresh scene has no buildings, so any building found afterwards comes from the
            // save.
            Assert.Empty(Object.FindObjectsOfType<Building>());
            SaveManager.LoadSaveFile(file, SaveLoadMask.BuiltStructures);
            Engine.Step(0.05f);

            Building building = Object.FindObjectsOfType<Building>().Single();
            // The names are sorted in descending order, so the check does not depend on the order
            // the constructs are stored in.
            Assert.Equal(new[] { "Wood", "Stone" }, building.floorManagers[0].constructs.Select(c => c.currentStyle.name).OrderByDescending(n => n));
            Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void ASavedDecorationMissingFromTheLibraryIsSkippedAndTheBuildingsAfterItStillLoad()
        {
            Engine.SceneBuilder = scene => Scenes.Pause();
            SceneManager.LoadScene("IslandScene");
            Engine.Step(0.05f);
            BuildWorld.Make(20);
            SaveManager.CreateNewSave(0, "Builders");
            int file = SaveManager.saveFiles.Count - 1;
            Foundation near = BuildWorld.Place(new Vector3(0, 0.7f, 0));
            BuildWorld.Place(new Vector3(20, 0.7f, 0));
            SaveManager.Save(SaveLoadMask.BuiltStructures, writeToFile: false);
            // The entry is added after Save, to the first saved structure's first floor. It is
            // built from the near foundation but carries the construct name "Lost".
            SaveManager.builtStructures[0].savedFloors[0].savedDecorations.Add(new PlacedObjectSaveData(near) { constructName = "Lost" });

            SceneManager.LoadScene("IslandScene");
            Engine.Step(0.05f);
            SaveManager.LoadSaveFile(file, SaveLoadMask.BuiltStructures);
            Engine.Step(0.05f);

            // Both foundations, at x 0 and x 20, must be back.
            Assert.Equal(new[] { 0f, 20f }, Object.FindObjectsOfType<Foundation>().Select(f => f.transform.position.x).OrderBy(x => x));
        }
    }
}
