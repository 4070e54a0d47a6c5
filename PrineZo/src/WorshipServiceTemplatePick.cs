namespace PrineZo
{
    /// <summary>
    /// The lines to put on a serviceless plan, and where they came from.
    /// </summary>
    public sealed class WorshipTemplatePick
    {
        /// <summary>
        /// Internal so that only this assembly creates picks; callers get them from the rules
        /// class.
        /// </summary>
        internal WorshipTemplatePick(
            WorshipTemplateOrigin origin,
            System.Collections.Generic.IReadOnlyList<WorshipTemplateLine> serviceLines,
            System.Collections.Generic.IReadOnlyList<BulletinTemplateItem> bulletinItems)
        {
            Origin = origin;
            ServiceLines = serviceLines;
            BulletinItems = bulletinItems;
        }

        public WorshipTemplateOrigin Origin { get; }

        /// <summary>The chosen service's ordered lines; only set when Origin is ServiceName.</summary>
        public System.Collections.Generic.IReadOnlyList<WorshipTemplateLine> ServiceLines { get; }

        /// <summary>The fixed bulletin items that went with the chosen church row.</summary>
        public System.Collections.Generic.IReadOnlyList<BulletinTemplateItem> BulletinItems { get; }

        public static WorshipTemplatePick Unreachable()
        {
            // Both lists are empty, never null, so callers can enumerate without checks.
            return new WorshipTemplatePick(
                WorshipTemplateOrigin.Unreachable,
                System.Array.Empty<WorshipTemplateLine>(),
                System.Array.Empty<BulletinTemplateItem>());
        }
    }

    /// <summary>
    /// What should reach the database when local templates reconcile. The one unnamed church row
    /// keeps the church fields; every entry of <see cref="Services"/> is a complete ordered list for
    /// the named row it follows and replaces that row's fields.
    /// </summary>
    public sealed class WorshipTemplateUpload
    {
        public WorshipTemplateUpload(
            System.Collections.Generic.IReadOnlyList<BulletinTemplateItem> church,
            System.Collections.Generic.IReadOnlyList<
                System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<WorshipTemplateLine>>> services)
        {
            Church = church;
            // A null service list becomes empty; Church keeps null to mean "leave the church row
            // alone".
            Services = services ?? System.Array.Empty<
                System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<WorshipTemplateLine>>>();
        }

        /// <summary>The church list to upload, or null when the site already has its own.</summary>
        public System.Collections.Generic.IReadOnlyList<BulletinTemplateItem> Church { get; }

        /// <summary>Named service templates to upload; empty when the site has them all.</summary>
        public System.Collections.Generic.IReadOnlyList<
            System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<WorshipTemplateLine>>> Services { get; }
    }
}
