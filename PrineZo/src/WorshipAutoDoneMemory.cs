/*
 * Keeps a JSON-backed record of the plan ids that the app itself has marked done, so that later
 * passes can tell them apart from plans done some other way. PlanIds is the list that is
 * serialized, and _ids is a set built from it on first use. Contains and Remember both work
 * through that set, and Remember also appends to the list. Save rewrites the list from the set,
 * sorted. Load falls back to an empty memory when the file is missing or cannot be read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace PrineZo
{
    /// <summary>
    /// Remembers the service plans the app itself has marked done.
    /// </summary>
    public sealed class WorshipServiceDoneMemory
    {
        /// <summary>
        /// Built lazily by Ids() from PlanIds; afterwards Contains and Remember read it instead of
        /// scanning the list.
        /// </summary>
        private HashSet<int> _ids;

        public List<int> PlanIds { get; set; } = new List<int>();

        public bool Contains(int planId)
        {
            // A zero or negative id never counts as remembered.
            return planId > 0 && Ids().Contains(planId);
        }

        public bool Remember(int planId)
        {
            // HashSet.Add returns false for an id already present, so a repeat returns false and
            // is not appended to PlanIds twice. The caller uses that false to skip an unneeded
            // save.
            if (planId <= 0 || !Ids().Add(planId))
            {
                return false;
            }
            PlanIds.Add(planId);
            return true;
        }

        public static WorshipServiceDoneMemory Load(string path = null)
        {
            string file = path ?? DefaultPath();
            try
            {
                if (!File.Exists(file))
                {
                    return new WorshipServiceDoneMemory();
                }
                WorshipServiceDoneMemory memory = JsonSerializer.Deserialize<WorshipServiceDoneMemory>(File.ReadAllText(file));
                // A file holding the JSON literal null deserializes to null, so it becomes an
                // empty memory.
                if (memory == null)
                {
                    memory = new WorshipServiceDoneMemory();
                }
                // A file with "PlanIds": null would otherwise leave a null list for Save and
                // Remember.
                if (memory.PlanIds == null)
                {
                    memory.PlanIds = new List<int>();
                }
                return memory;
            }
            catch (Exception caught) when (caught is IOException
                || caught is JsonException
                || caught is UnauthorizedAccessException)
            {
                // A file that cannot be read yields an empty memory, and the next Save overwrites
                // it.
                return new WorshipServiceDoneMemory();
            }
        }

        public void Save(string path = null)
        {
            // Duplicates and non-positive ids are gone from the set, so [5, 3, 5, -1] is written
            // as [3, 5].
            PlanIds = Ids().OrderBy(id => id).ToList();
            // Rebuilt so the set matches the list that was just reassigned.
            _ids = new HashSet<int>(PlanIds);

            string file = path ?? DefaultPath();
            string folder = Path.GetDirectoryName(file);
            // A bare file name has no directory part, so nothing is created for it.
            if (!string.IsNullOrWhiteSpace(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(
                file,
                JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
        }

        public static string DefaultPath()
        {
            return Path.Combine(LocalDatabaseSettings.DataDirectory, "worship-service-done.json");
        }

        private HashSet<int> Ids()
        {
            if (_ids != null)
            {
                return _ids;
            }
            _ids = new HashSet<int>();
            if (PlanIds != null)
            {
                foreach (int id in PlanIds)
                {
                    if (id > 0)
                    {
                        _ids.Add(id);
                    }
                }
            }
            return _ids;
        }
    }

    /// <summary>What the automatic marking did for one plan; used for the tray notice.</summary>
    public readonly record struct WorshipAutoDoneNotice(
        int PlanId, bool Copies, bool Streaming, bool Other, bool MissingCcli);
}
