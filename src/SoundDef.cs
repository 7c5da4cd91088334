/*
 * Holds a static lookup table that maps sound keys to four-slot definitions: a resource-style clip
 * path, a volume setting, a category string and an integer. Callers look entries up by key and
 * read the slots by position, so code that reads the table and every entry must agree on that
 * order. Several keys can share one clip with different settings. For example, the two muzzle-shot
 * keys both name the same path.
 */
using UnityEngine;
using System.Collections;

public static partial class SoundDef
{
    /// <summary>
    /// The collection initializer calls Hashtable.Add for each pair, so a repeated key would throw
    /// when the class is first initialized. Keys match case-sensitively, and a missing key returns
    /// null rather than throwing. The readonly modifier only stops the field from being reassigned:
    /// entries can still be added, removed or replaced at runtime. The volume slot holds either a
    /// boxed SOUND_VOLUME member or the boxed int -1, so readers must handle both types. The
    /// trailing integer varies from 0 up to 99 and is read by position, like the other slots.
    /// </summary>
    public static readonly Hashtable DEFS = new Hashtable
    {
        #region Player
        { "player_gunshotmuzzle",       new object[] { "pl/pl_crbn_shot1",          SOUND_VOLUME.QUIRK,  "pl",              1 } },
        { "pl_gunshootmuzzle",          new object[] { "pl/pl_crbn_shot1",          SOUND_VOLUME.QUIRK,  "pl",              1 }},
        { "player_gunshotmuzzle_m134",  new object[] { "wpn/WPN_M134_Shooting3",     SOUND_VOLUME.QUIRK,  "wpn",             2 } },
        { "player_gunshot_skreamern",   new object[] { "npc/aerial_bomber",         SOUND_VOLUME.FVEDIUM,"evt",             1 } },
        { "player_hitmarker",           new object[] { "pl/pl_hit_confirm1",        SOUND_VOLUME.LOW,    "pl",              1 } },
        { "player_hitmarker2",          new object[] { "pl/pl_hit_confirm2",        SOUND_VOLUME.LOW,    "pl",              1 } },
        { "player_headshot",            new object[] { "pl/pl_hit_headshot1a",      SOUND_VOLUME.LOW,    "pl",              1 } },
        { "player_headshot2",           new object[] { "pl/pl_hit_headshot2a",      SOUND_VOLUME.LOW,    "pl",              1 } },
        { "player_rain",                new object[] { "rain/rain_loop",            SOUND_VOLUME.LOW,    "env",             1 } },
        { "player_rain_v2",             new object[] { "rain/rain_loop_vect",       SOUND_VOLUME.LOW,    "env",             1 } },
        { "player_jetpack",             new object[] { "wpn/rocketreload4",         SOUND_VOLUME.LOW,    "wpn",             99 } },
        { "player_drip1",               new object[] { "env/drip1",                 SOUND_VOLUME.FVEDIUM,    "env",         1 } },
        #endregion
        #region Enemies
        { "npc_crbn_dist",              new object[] { "npc/examofficer_dist1",     SOUND_VOLUME.QUIRK,  "npc",             8 } },
        { "npc_desertshot",             new object[] { "npc/PT_KER_01",             SOUND_VOLUME.NORMAL, "npc",             15 } },
        { "npc_soviet_shot",            new object[] { "npc/PT_AK47_01",            SOUND_VOLUME.SUBDUED, "npc",            35 } },
        { "npc_soviet_shot_center",     new object[] { "npc/PT_AK47_01",            SOUND_VOLUME.NORMAL, "npc",             35 } },
        { "trt_remote_explode",         new object[] { "evt/explo_remote",          SOUND_VOLUME.NORMAL, "trt",             3 } },
        { "trt_explode_russian",        new object[] { "evt/explo5",                SOUND_VOLUME.NORMAL, "trt",             3 } },
        { "evt_alarm_npc_hack",         new object[] { "evt/s_alarm2",              SOUND_VOLUME.NORMAL, "sys",             3 } },
        { "evt_rocket_launch",          new object[] { "evt/explo3_fire",           SOUND_VOLUME.NORMAL, "wpn",             2 } },
        { "wpn_b21_swordswoosh",        new object[] { "npc/jetpack_swoosh2",       SOUND_VOLUME.SUBDUED, "wpn",            3 } },
        { "wpn_mp5_bullet",             new object[] { "npc/mp5_bullet1",           SOUND_VOLUME.SUBDUED, "wpn",            6 } },
        { "wpn_mp5_bullet2",            new object[] { "npc/mp5_bullet2",           SOUND_VOLUME.NORMAL, "wpn",             0 } },
        { "wpn_mp5_bullet3",            new object[] { "npc/mp5_bullet3",           SOUND_VOLUME.NORMAL, "wpn",             0 } },
        { "wpn_mp5_bullet4",            new object[] { "npc/mp5_bullet4",           SOUND_VOLUME.NORMAL, "wpn",             0 } },
        { "wpn_b21_shot",               new object[] { "npc/op_guard_shot0",        SOUND_VOLUME.LOW, "wpn",                8 } },
        { "npc_can_see_target",         new object[] { "npc/npc_investigate",       -1,   "npc",                            3 } },
        { "bd_lost_target",             new object[] { "phantomgaze/lost_target",   -1,   "npc",                            3 } },
        { "cloaked",                    new object[] { "npc/ghost_assasin_cloak",   -1,   "npc",                            4 } },
        { "stunning",                   new object[] { "npc/static",                -1,   "npc",                            4 } },
        { "b4_distortionsound",         new object[] { "npc/b4_distortion",         -1,   "sys",                            4 } },
        { "HGHunterTargetDown",         new object[] { "npc/hg_hunter_death",         SOUND_VOLUME.SUBDUED,   "sys",        4 } }
        #endregion
    };
}
