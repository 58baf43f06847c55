/*
 * Project settings stored under "Lugh", holding tag catalogs for actors, control schemes and UI
 * flags.
 */
using UnityEngine;

namespace RaltaRix.Lugh;

[SettingsFile(storageKey = "Lugh")]
public class LughSettings : RuntimeSettings<LughSettings>
{
    public TagCatalog actors;

    public TagCatalog controlSchemes;

    public TagCatalog uiFlags;

    protected override string dialogPath => "RaltaRix/Lugh";
    protected override string dialogLabel => "Lugh (UGUI Improved)";
}
