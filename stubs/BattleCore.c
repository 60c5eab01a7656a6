/*
 * Stand-in for the native BattleCore engine, built into libBattleCore.so for the example and the
 * tests. It is not the engine: it keeps a plain state (the game, and players 0 and 1), returns what
 * was put in and computes no fight. The host fills that state through BattleCoreStub_Set and runs
 * one engine frame with BattleCoreStub_Frame. Its Bluetooth device is a loopback that finds itself
 * and talks to itself.
 */
#include <stdarg.h>
#include <stddef.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* Layouts of the C# structs in src/. */
typedef struct { float x, y, z, w; } Vector;
typedef struct { Vector vx, vy, vz, vw; } Matrix;
typedef struct { Vector pos, rot, scale; } Transform;
typedef struct { float r, g, b, a; } Color;
typedef struct { unsigned id; int point, point_max, waza_type, guide, rarity; float precede_frame; } WazaCardInfo;
typedef struct { int type, icon, frame, frame_max; } BuffInfo;
typedef struct {
    short group_no, index_no, attr, type;
    int parent;
    float offset_x, offset_y, offset_z, len_x, len_y, len_z, radius, radius_min, rate, height;
} HitObjectInfo;
typedef struct { char *name; int value; } NamedInt; /* FlagInfo, IntInfo and MotHeadHistory */
typedef struct { char *name; float value; } NamedFloat;
typedef struct { char *name; char *value; } NamedString;
typedef struct {
    Vector pos;
    float dir;
    char *hdr_rscname, *hdr_name;
    float frame;
    int frame_max, abs_frame;
    char *mot_name;
    float mot_frame;
    int mot_frame_max;
    char *hdr_reserve;
    float life, life_max;
    int combo_num, chain_num, wazarush_num, air_combo_num;
    NamedInt hdr_history[20];
    int flag_info_num, mode_info_num, int_info_num, float_info_num;
    NamedInt *flag_info;
    NamedString *mode_info;
    NamedInt *int_info;
    NamedFloat *float_info;
    char *damage_adjust_str;
} PlayerInfo;
typedef struct { unsigned attack_count, hit_count, max_combo, guard_count, throw_count, max_chain, max_waza_rush; } GamePlayLog;
typedef struct { int id, command, waza_type; } CommandData;
typedef struct { int id, action_set_id, action_type, character_id, action_group_id, guard_cancel, having_command_id, frame_length, odds; } ActionData;
typedef struct { int id, character_id; float near_distance, middle_distance, far_distance; } CpuAICharacterData;
typedef struct { int id, cpu_management_group_id, rest[27]; } CpuAIManagementData;
typedef struct { float distance; int counter_card_delay_min, counter_card_delay_max, counter_right_back_percent; } CpuAIInfo;
typedef struct { int chara_id, chara_rarity, attribute; float power, life; int level; short waza_type[9]; } BluetoothPrefighterInfo;

enum { MAX_RECORDS = 32, CARD_MAX = 9, BUFF_NUM = 4 };
enum { KEY_PAUSE = 0x80 };
enum { ST_SPHERE = 1, ST_CYLINDER_ALIGNED_Y, ST_SOFTCYLINDER_ALINED_Y, ST_AABB, ST_OBB, ST_CAPSULE = 8 };
enum { COLOR_BLUE = 0xFFFF0000u, COLOR_RED = 0xFF0000FFu, COLOR_YELLOW = 0xFF00FFFFu, COLOR_WHITE = 0xFFFFFFFFu };
enum { GLES_CONSTRUCT = 0 };
enum { BLUETOOTH_ERROR_DISCONNECTED = 1, PACKET_MAX = 8, PACKET_SIZE = 256 };

typedef struct {
    PlayerInfo info; /* also read by getLife, getComboNum, getMotheadName (hdr_name) and the rest */
    NamedInt flag_info[MAX_RECORDS], int_info[MAX_RECORDS];
    NamedString mode_info[MAX_RECORDS];
    NamedFloat float_info[MAX_RECORDS];
    char *name, *key_dump, *bone_name[MAX_RECORDS], *mothead_list[MAX_RECORDS];
    float life_extra, attribute, enemy_distance, wall_distance;
    int rarity, level, chara_variation, character_id, model_visible, hedron_visible, rage;
    int special_attack_point, special_attack_point_max, recovery_frame, juggle_frame;
    int win_round_count, win_round_count_max, cpu_input_valid;
    unsigned model_flag;
    Color fresnel;
    Matrix matrix[MAX_RECORDS];
    Transform transform[MAX_RECORDS];
    int parent[MAX_RECORDS], damage[MAX_RECORDS];
    unsigned char flag[64];
    WazaCardInfo card[CARD_MAX];
    BuffInfo buff[BUFF_NUM];
    HitObjectInfo hit[MAX_RECORDS];
    int matrix_num, transform_num, parent_num, bone_name_num, mothead_list_num;
    int card_num, damage_num, flag_num, hit_num;
} Player;

typedef struct { int type; char *name; int priority; } LoadRequest;
typedef struct { char *id; int player, type, attribute; char *data; } EventRequest;

typedef struct {
    float battle_time, game_speed;
    int paused, can_pause, winner, round, stage_id, gl_constructed;
    GamePlayLog play_log;
    char *gl_vendor, *gl_renderer, *gl_version, *gl_extensions;
    LoadRequest load[MAX_RECORDS];
    int release[MAX_RECORDS];
    EventRequest event[MAX_RECORDS];
    int load_num, release_num, event_num;
} Game;

static Player players[2];
static Game game = { .game_speed = 1.0f };

static Player *player(int player_no)
{
    return player_no == 0 || player_no == 1 ? &players[player_no] : NULL;
}

/* ---- The engine's external interface ---- */

static struct {
    int started;
    void (*output_tty)(const char *);
    void (*free_memory)(void *);
    int (*load_resource)(int, const char *, int, void **, unsigned *);
    void (*release_resource)(int);
    unsigned (*get_player_input)(int); /* reserved: registered, not called */
    void (*draw_line)(const Vector *, const Vector *, unsigned);
    void (*draw_sphere)(const Vector *, const Vector *, unsigned);
    void (*draw_cylinder)(const Vector *, const Vector *, unsigned);
    void (*draw_box)(const Transform *, unsigned);
    void (*draw_capsule)(const Transform *, float, unsigned);
    void (*exec_before)(void);
    void (*exec_after)(void);
    void (*display_debug_string_one_time)(float, unsigned, const char *);
    void (*display_debug_string)(float, float, unsigned, const char *);
    unsigned (*get_debug_input)(int);
    void (*request_event)(const char *, int, const void *, unsigned, unsigned, unsigned);
} ext;

/* The stand-in makes every load inside its frame, which is the main thread, whatever the flag. */
void BattleCoreExtInterface_StartExtInterface(int call_loadresource_in_mainthread)
{
    (void)call_loadresource_in_mainthread;
    memset(&ext, 0, sizeof ext);
    ext.started = 1;
}

void BattleCoreExtInterface_StopExtInterface(void)
{
    memset(&ext, 0, sizeof ext);
}

#define EXT_SETTER(name, member) \
    void BattleCoreExtInterface_##name(void *func) { if (ext.started) *(void **)&ext.member = func; }
EXT_SETTER(SetOutputTTYFunc, output_tty)
EXT_SETTER(SetFreeResourceMemoryFunc, free_memory)
EXT_SETTER(SetLoadResourceFunc, load_resource)
EXT_SETTER(SetReleaseResourceFunc, release_resource)
EXT_SETTER(SetGetPlayerInputFunc, get_player_input)
EXT_SETTER(SetDrawDebugLineFunc, draw_line)
EXT_SETTER(SetDrawDebugSphereFunc, draw_sphere)
EXT_SETTER(SetDrawDebugCylinderFunc, draw_cylinder)
EXT_SETTER(SetDrawDebugBoxFunc, draw_box)
EXT_SETTER(SetDrawDebugCapsuleFunc, draw_capsule)
EXT_SETTER(SetExecBeforeFrameProc, exec_before)
EXT_SETTER(SetExecAfterFrameProc, exec_after)
EXT_SETTER(SetDisplayDebugStringOneTimeFunc, display_debug_string_one_time)
EXT_SETTER(SetDisplayDebugStringFunc, display_debug_string)
EXT_SETTER(SetGetDebugInputFunc, get_debug_input)
EXT_SETTER(SetRequestEventFunc, request_event)

/* Calls a registered function; an unregistered one is skipped. */
#define EXT_CALL(member, ...) do { if (ext.member) ext.member(__VA_ARGS__); } while (0)

static void output_tty(const char *format, ...) __attribute__((format(printf, 1, 2)));
static void output_tty(const char *format, ...)
{
    char line[256];
    va_list args;
    if (!ext.output_tty)
        return;
    va_start(args, format);
    vsnprintf(line, sizeof line, format, args);
    va_end(args);
    ext.output_tty(line);
}

static void draw_hit_object(const Player *p, const HitObjectInfo *hit)
{
    Vector center = { p->info.pos.x + hit->offset_x, p->info.pos.y + hit->offset_y, p->info.pos.z + hit->offset_z, 1.0f };
    Vector round = { hit->radius, hit->radius, hit->radius, 0.0f };
    Vector cylinder = { hit->radius, hit->height, hit->radius, 0.0f };
    Transform box = { center, { 0.0f, 0.0f, 0.0f, 1.0f }, { hit->len_x, hit->len_y, hit->len_z, 0.0f } };
    Transform capsule = { center, { 0.0f, 0.0f, 0.0f, 1.0f }, round };
    unsigned color = hit->attr == 0 ? COLOR_RED : COLOR_BLUE;
    switch (hit->type) {
    case ST_SPHERE: EXT_CALL(draw_sphere, &center, &round, color); break;
    case ST_CYLINDER_ALIGNED_Y:
    case ST_SOFTCYLINDER_ALINED_Y: EXT_CALL(draw_cylinder, &center, &cylinder, color); break;
    case ST_AABB:
    case ST_OBB: EXT_CALL(draw_box, &box, color); break;
    case ST_CAPSULE: EXT_CALL(draw_capsule, &capsule, hit->height, color); break;
    }
}

static void load_resource(const LoadRequest *request)
{
    void *memory = NULL;
    unsigned size = 0;
    if (!ext.load_resource)
        return;
    if (!ext.load_resource(request->type, request->name, request->priority, &memory, &size)) {
        char message[256];
        snprintf(message, sizeof message, "LoadResource failed: %s", request->name);
        EXT_CALL(display_debug_string_one_time, 3.0f, COLOR_RED, message);
        return;
    }
    EXT_CALL(free_memory, memory);
    output_tty("loaded %s (%u bytes)", request->name, size);
}

void BattleCoreStub_Frame(void)
{
    char text[256];
    EXT_CALL(exec_before);
    if (ext.get_debug_input && (ext.get_debug_input(0) & KEY_PAUSE) && game.can_pause)
        game.paused = !game.paused;
    if (!game.paused)
        game.battle_time += game.game_speed / 60.0f;
    for (int p = 0; p < 2; ++p)
        for (int i = 0; i < players[p].hit_num; ++i)
            draw_hit_object(&players[p], &players[p].hit[i]);
    EXT_CALL(draw_line, &players[0].info.pos, &players[1].info.pos, COLOR_YELLOW);
    for (int p = 0; p < 2; ++p) {
        snprintf(text, sizeof text, "%s life %g", players[p].name ? players[p].name : "", players[p].info.life);
        EXT_CALL(display_debug_string, 10.0f, 10.0f + 20.0f * p, COLOR_WHITE, text);
    }
    for (int i = 0; i < game.load_num; ++i)
        load_resource(&game.load[i]);
    for (int i = 0; i < game.release_num; ++i)
        EXT_CALL(release_resource, game.release[i]);
    for (int i = 0; i < game.event_num; ++i) {
        const EventRequest *e = &game.event[i];
        EXT_CALL(request_event, e->id, e->player, e->data, e->data ? (unsigned)strlen(e->data) : 0u,
                 (unsigned)e->type, (unsigned)e->attribute);
    }
    game.load_num = game.release_num = game.event_num = 0;
    EXT_CALL(exec_after);
}

/* ---- The host's part: BattleCoreStub_Set ---- */

/*
 * A field is an array of records in the game's or a player's state. Its format gives each record
 * member in order: c (byte), h (short), i (int), f (float), s (string), laid out as C lays out a
 * struct of them. A field with a count takes as many records as are given; one without it takes up
 * to its max and leaves the rest empty.
 */
typedef struct {
    const char *name;
    int game;
    size_t offset, count_offset;
    const char *format;
    int max;
} Field;

#define NO_COUNT ((size_t)-1)
#define LENGTH(type, member) (int)(sizeof(((type *)0)->member) / sizeof(((type *)0)->member[0]))
enum { IN_Game = 1, IN_Player = 0 };
#define ONE(type, name, member, format) { name, IN_##type, offsetof(type, member), NO_COUNT, format, 1 }
#define FIXED(type, name, member, format) { name, IN_##type, offsetof(type, member), NO_COUNT, format, LENGTH(type, member) }
#define LIST(type, name, member, count, format) { name, IN_##type, offsetof(type, member), offsetof(type, count), format, LENGTH(type, member) }

static const Field fields[] = {
    ONE(Game, "battle_time", battle_time, "f"),
    ONE(Game, "game_speed", game_speed, "f"),
    ONE(Game, "paused", paused, "i"),
    ONE(Game, "can_pause", can_pause, "i"),
    ONE(Game, "winner", winner, "i"),
    ONE(Game, "round", round, "i"),
    ONE(Game, "play_log", play_log, "iiiiiii"),
    ONE(Game, "gl_vendor", gl_vendor, "s"),
    ONE(Game, "gl_renderer", gl_renderer, "s"),
    ONE(Game, "gl_version", gl_version, "s"),
    ONE(Game, "gl_extensions", gl_extensions, "s"),
    ONE(Game, "stage_id", stage_id, "i"),
    LIST(Game, "load", load, load_num, "isi"),
    LIST(Game, "release", release, release_num, "i"),
    LIST(Game, "event", event, event_num, "siiis"),

    ONE(Player, "name", name, "s"),
    ONE(Player, "life_extra", life_extra, "f"),
    ONE(Player, "attribute", attribute, "f"),
    ONE(Player, "rarity", rarity, "i"),
    ONE(Player, "level", level, "i"),
    ONE(Player, "chara_variation", chara_variation, "i"),
    ONE(Player, "character_id", character_id, "i"),
    ONE(Player, "model_visible", model_visible, "i"),
    ONE(Player, "model_flag", model_flag, "i"),
    ONE(Player, "hedron_visible", hedron_visible, "i"),
    ONE(Player, "special_attack_point", special_attack_point, "i"),
    ONE(Player, "special_attack_point_max", special_attack_point_max, "i"),
    ONE(Player, "rage", rage, "i"),
    ONE(Player, "enemy_distance", enemy_distance, "f"),
    ONE(Player, "wall_distance", wall_distance, "f"),
    ONE(Player, "recovery_frame", recovery_frame, "i"),
    ONE(Player, "juggle_frame", juggle_frame, "i"),
    ONE(Player, "fresnel", fresnel, "ffff"),
    ONE(Player, "win_round_count", win_round_count, "i"),
    ONE(Player, "win_round_count_max", win_round_count_max, "i"),
    ONE(Player, "key_dump", key_dump, "s"),
    LIST(Player, "mothead_list", mothead_list, mothead_list_num, "s"),
    LIST(Player, "matrix", matrix, matrix_num, "ffffffffffffffff"),
    LIST(Player, "transform", transform, transform_num, "ffffffffffff"),
    LIST(Player, "parent", parent, parent_num, "i"),
    LIST(Player, "bone_name", bone_name, bone_name_num, "s"),
    LIST(Player, "card", card, card_num, "iiiiiif"),
    FIXED(Player, "buff", buff, "iiii"),
    LIST(Player, "damage", damage, damage_num, "i"),
    LIST(Player, "flag", flag, flag_num, "c"),
    LIST(Player, "hit", hit, hit_num, "hhhhiffffffffff"),
    ONE(Player, "pos", info.pos, "ffff"),
    ONE(Player, "dir", info.dir, "f"),
    ONE(Player, "hdr_rscname", info.hdr_rscname, "s"),
    ONE(Player, "mothead", info.hdr_name, "s"),
    ONE(Player, "frame", info.frame, "f"),
    ONE(Player, "frame_max", info.frame_max, "i"),
    ONE(Player, "abs_frame", info.abs_frame, "i"),
    ONE(Player, "mot_name", info.mot_name, "s"),
    ONE(Player, "mot_frame", info.mot_frame, "f"),
    ONE(Player, "mot_frame_max", info.mot_frame_max, "i"),
    ONE(Player, "hdr_reserve", info.hdr_reserve, "s"),
    ONE(Player, "life", info.life, "f"),
    ONE(Player, "life_max", info.life_max, "f"),
    ONE(Player, "combo", info.combo_num, "i"),
    ONE(Player, "chain", info.chain_num, "i"),
    ONE(Player, "waza_rush", info.wazarush_num, "i"),
    ONE(Player, "air_combo", info.air_combo_num, "i"),
    FIXED(Player, "hdr_history", info.hdr_history, "si"),
    LIST(Player, "flag_info", flag_info, info.flag_info_num, "si"),
    LIST(Player, "mode_info", mode_info, info.mode_info_num, "ss"),
    LIST(Player, "int_info", int_info, info.int_info_num, "si"),
    LIST(Player, "float_info", float_info, info.float_info_num, "sf"),
    ONE(Player, "damage_adjust", info.damage_adjust_str, "s"),
};

static size_t member_size(char type)
{
    return type == 'c' ? 1 : type == 'h' ? 2 : type == 's' ? sizeof(char *) : 4;
}

/* Puts each member's offset into offsets and returns the record's size. */
static size_t record_layout(const char *format, size_t *offsets)
{
    size_t offset = 0, align = 1;
    for (int i = 0; format[i]; ++i) {
        size_t size = member_size(format[i]);
        offset = (offset + size - 1) / size * size;
        offsets[i] = offset;
        offset += size;
        if (size > align)
            align = size;
    }
    return (offset + align - 1) / align * align;
}

static void put_value(char *member, char type, const char *word)
{
    switch (type) {
    case 'c': *(unsigned char *)member = (unsigned char)strtoll(word, NULL, 0); break;
    case 'h': *(short *)member = (short)strtoll(word, NULL, 0); break;
    case 'i': *(int *)member = (int)strtoll(word, NULL, 0); break;
    case 'f': *(float *)member = strtof(word, NULL); break;
    case 's': *(char **)member = strdup(word); break;
    }
}

int BattleCoreStub_Set(int player_no, const char *field, const char *values)
{
    char *base = player_no == -1 ? (char *)&game : (char *)player(player_no);
    const Field *f = NULL;
    for (size_t i = 0; i < sizeof fields / sizeof fields[0]; ++i)
        if (fields[i].game == (player_no == -1) && strcmp(fields[i].name, field) == 0)
            f = &fields[i];
    if (!base || !f)
        return 0;

    size_t offsets[16], size = record_layout(f->format, offsets);
    char *records = base + f->offset;
    for (int r = 0; r < f->max; ++r)
        for (int i = 0; f->format[i]; ++i)
            if (f->format[i] == 's')
                free(*(char **)(records + r * size + offsets[i]));
    memset(records, 0, size * f->max);

    char *words = strdup(values ? values : ""), *rest;
    char *word = strtok_r(words, " \t\n", &rest);
    int count = 0;
    for (; word && count < f->max; ++count)
        for (int i = 0; f->format[i] && word; ++i, word = strtok_r(NULL, " \t\n", &rest))
            put_value(records + count * size + offsets[i], f->format[i], word);
    if (f->count_offset != NO_COUNT)
        *(int *)(base + f->count_offset) = count;
    free(words);
    return 1;
}

/* ---- Players ---- */

#define PLAYER_GET(type, name, value) \
    type BattleCorePlayerInterface_##name(int player_no) { Player *p = player(player_no); return p ? (value) : 0; }
PLAYER_GET(float, GetLife, p->info.life)
PLAYER_GET(float, GetLifeMax, p->info.life_max)
PLAYER_GET(float, GetLifeExtra, p->life_extra)
PLAYER_GET(int, GetRarity, p->rarity)
PLAYER_GET(int, GetLevel, p->level)
PLAYER_GET(int, GetCharaVariation, p->chara_variation)
PLAYER_GET(float, GetCharacterAttribute, p->attribute)
PLAYER_GET(const char *, GetPlayerName, p->name)
PLAYER_GET(int, GetCharacterID, p->character_id)
PLAYER_GET(int, GetModelVisible, p->model_visible)
PLAYER_GET(unsigned, GetModelFlag, p->model_flag)
PLAYER_GET(int, GetHedronVisible, p->hedron_visible)
PLAYER_GET(int, GetSpecialAttackPoint, p->special_attack_point)
PLAYER_GET(int, GetSpecialAttackPointMax, p->special_attack_point_max)
PLAYER_GET(int, GetComboNum, p->info.combo_num)
PLAYER_GET(int, GetChainNum, p->info.chain_num)
PLAYER_GET(int, GetWazaRushNum, p->info.wazarush_num)
PLAYER_GET(int, IsRage, p->rage)
PLAYER_GET(float, GetEnemyDistance, p->enemy_distance)
PLAYER_GET(float, GetWallDistance, p->wall_distance)
PLAYER_GET(int, GetRecoveryFrame, p->recovery_frame)
PLAYER_GET(int, GetJuggleFrame, p->juggle_frame)
PLAYER_GET(int, GetWinRoundCount, p->win_round_count)
PLAYER_GET(int, GetWinRoundCountMax, p->win_round_count_max)
PLAYER_GET(const char *, GetMotheadName, p->info.hdr_name)
PLAYER_GET(const char *, GetKeyDumpData, p->key_dump)
PLAYER_GET(int, GetWazaCardNum, p->card_num)

/* An array and its count; null and zero for an unknown player or an empty array. */
#define PLAYER_ARRAY(name, array, count) \
    void *BattleCorePlayerInterface_##name(int player_no, int *num) \
    { \
        Player *p = player(player_no); \
        *num = p ? p->count : 0; \
        return *num > 0 ? (void *)p->array : NULL; \
    }
PLAYER_ARRAY(GetCharacterMatrix, matrix, matrix_num)
PLAYER_ARRAY(GetCharacterTransform, transform, transform_num)
PLAYER_ARRAY(GetWazaCardArray, card, card_num)
PLAYER_ARRAY(GetDamageArray, damage, damage_num)
PLAYER_ARRAY(GetFlagArray, flag, flag_num)
PLAYER_ARRAY(GetMotheadNameList, mothead_list, mothead_list_num)
PLAYER_ARRAY(GetHitObjectInfo, hit, hit_num)

int BattleCorePlayerInterface_GetMatrixHierarchy(int player_no, int *outbuf, int bufnum)
{
    Player *p = player(player_no);
    int num = p ? (p->parent_num < bufnum ? p->parent_num : bufnum) : 0;
    for (int i = 0; i < num; ++i)
        outbuf[i] = p->parent[i];
    return num;
}

const char *BattleCorePlayerInterface_GetBoneName(int player_no, int index)
{
    Player *p = player(player_no);
    return p && index >= 0 && index < p->bone_name_num ? p->bone_name[index] : NULL;
}

WazaCardInfo *BattleCorePlayerInterface_GetWazaCardInfo(int player_no, int index)
{
    Player *p = player(player_no);
    return p && index >= 0 && index < p->card_num ? &p->card[index] : NULL;
}

BuffInfo *BattleCorePlayerInterface_GetBuffInfo(int player_no, int index)
{
    Player *p = player(player_no);
    return p && index >= 0 && index < BUFF_NUM ? &p->buff[index] : NULL;
}

void BattleCorePlayerInterface_GetFresnelColor(int player_no, Color *col)
{
    Player *p = player(player_no);
    *col = p ? p->fresnel : (Color){ 0 };
}

int BattleCorePlayerInterface_GetPlayerInfo(int player_no, PlayerInfo *outbuf)
{
    Player *p = player(player_no);
    if (!p)
        return 0;
    *outbuf = p->info;
    outbuf->flag_info = p->flag_info;
    outbuf->mode_info = p->mode_info;
    outbuf->int_info = p->int_info;
    outbuf->float_info = p->float_info;
    return 1;
}

void BattleCorePlayerInterface_SetHitObjectInfo(int player_no, HitObjectInfo hitobj)
{
    Player *p = player(player_no);
    int i = 0;
    if (!p)
        return;
    while (i < p->hit_num && !(p->hit[i].group_no == hitobj.group_no && p->hit[i].index_no == hitobj.index_no))
        ++i;
    if (i == MAX_RECORDS)
        return;
    p->hit[i] = hitobj;
    if (i == p->hit_num)
        ++p->hit_num;
}

/* ---- The game ---- */

float BattleCoreGameInfoInterface_getBattleTime(void) { return game.battle_time; }
float BattleCoreGameInfoInterface_getGameSpeed(void) { return game.game_speed; }
void BattleCoreGameInfoInterface_setGameSpeed(float speed) { game.game_speed = speed; }
int BattleCoreGameInfoInterface_isGamePaused(void) { return game.paused; }
int BattleCoreGameInfoInterface_canGamePause(void) { return game.can_pause; }
int BattleCoreGameInfoInterface_getWinnerPlayerNo(void) { return game.winner; }
int BattleCoreGameInfoInterface_getRoundNo(void) { return game.round; }
void BattleCoreGameInfoInterface_getGamePlayLog(GamePlayLog *log) { *log = game.play_log; }

/* The GL strings are readable between the Construct and the Destruct render events. */
static void gles_event(int event_id) { game.gl_constructed = event_id == GLES_CONSTRUCT; }
void *BattleCoreGameInfoInterface_GLES_RegisterEventFunc(void) { return (void *)gles_event; }
const char *BattleCoreGameInfoInterface_GLES_GetVendor(void) { return game.gl_constructed ? game.gl_vendor : NULL; }
const char *BattleCoreGameInfoInterface_GLES_GetRenderer(void) { return game.gl_constructed ? game.gl_renderer : NULL; }
const char *BattleCoreGameInfoInterface_GLES_GetVersion(void) { return game.gl_constructed ? game.gl_version : NULL; }
const char *BattleCoreGameInfoInterface_GLES_GetExtensions(void) { return game.gl_constructed ? game.gl_extensions : NULL; }

/* ---- CPU AI ---- */

static struct {
    CpuAIInfo info;
    CommandData *command;
    ActionData *action;
    CpuAIManagementData *management;
    CpuAICharacterData *character;
    int command_num, action_num, management_num, character_num;
    int cpu_player, ai_group_id, action_group_id, command_id, action_found;
} ai;

static void *copy_table(void *table, int *num, const void *rows, int row_num, size_t row_size, const char *name)
{
    free(table);
    table = malloc(row_num > 0 ? row_num * row_size : 1);
    *num = row_num > 0 ? row_num : 0;
    memcpy(table, rows, *num * row_size);
    output_tty("CpuAI_Setup%s: %d rows", name, *num);
    return table;
}

void BattleCoreGameInfoInterface_CpuAI_SetupCpuAIInfo(const CpuAIInfo *info)
{
    ai.info = *info;
    output_tty("CpuAI_SetupCpuAIInfo: distance %g, counter card delay %d-%d, counter right back %d%%", info->distance,
               info->counter_card_delay_min, info->counter_card_delay_max, info->counter_right_back_percent);
}

void BattleCoreGameInfoInterface_CpuAI_SetupCommandDB(const CommandData *rows, int num)
{
    ai.command = copy_table(ai.command, &ai.command_num, rows, num, sizeof *rows, "CommandDB");
}

void BattleCoreGameInfoInterface_CpuAI_SetupActionDB(const ActionData *rows, int num)
{
    ai.action = copy_table(ai.action, &ai.action_num, rows, num, sizeof *rows, "ActionDB");
}

void BattleCoreGameInfoInterface_CpuAI_SetupCpuAIManagementDB(const CpuAIManagementData *rows, int num)
{
    ai.management = copy_table(ai.management, &ai.management_num, rows, num, sizeof *rows, "CpuAIManagementDB");
}

void BattleCoreGameInfoInterface_CpuAI_SetupCharacterDB(const CpuAICharacterData *rows, int num)
{
    ai.character = copy_table(ai.character, &ai.character_num, rows, num, sizeof *rows, "CharacterDB");
}

/* Makes player_no the CPU player; an id that no row has leaves -1 and no action. */
int BattleCorePlayerInterface_ChangeAI(int player_no, int cpu_management_id, int action_set_id)
{
    if (!player(player_no))
        return 0;
    ai.cpu_player = player_no;
    ai.ai_group_id = ai.action_group_id = ai.command_id = -1;
    ai.action_found = 0;
    for (int i = 0; i < ai.management_num && ai.ai_group_id == -1; ++i)
        if (ai.management[i].id == cpu_management_id)
            ai.ai_group_id = ai.management[i].cpu_management_group_id;
    for (int i = 0; i < ai.action_num && !ai.action_found; ++i)
        if (ai.action[i].action_set_id == action_set_id) {
            ai.action_group_id = ai.action[i].action_group_id;
            ai.command_id = ai.action[i].having_command_id;
            ai.action_found = 1;
        }
    return ai.action_found;
}

int BattleCorePlayerInterface_SetCpuPlayerInputValid(int player_no, int isValid)
{
    Player *p = player(player_no);
    if (p)
        p->cpu_input_valid = isValid;
    return p != NULL;
}

int BattleCorePlayerInterface_GetCurrentAIGroupId(void) { return ai.ai_group_id; }
int BattleCorePlayerInterface_GetCurrentActionGroupId(void) { return ai.action_group_id; }
int BattleCorePlayerInterface_GetCurrentCommandId(void) { return ai.command_id; }
int BattleCorePlayerInterface_GetActionPlaying(void) { return ai.action_found && players[ai.cpu_player].cpu_input_valid; }

int BattleCorePlayerInterface_GetWazaCardType(int cardIndex)
{
    const Player *p = &players[ai.cpu_player];
    return cardIndex >= 0 && cardIndex < p->card_num ? p->card[cardIndex].waza_type : 0;
}

/* ---- Bluetooth versus: a loopback device that finds itself and talks to itself ---- */

static struct {
    void (*on_error_dialog_shown)(int);
    void (*on_invitation_received)(const char *, int);
    void (*on_rematch_dialog_shown)(void);
    void (*on_menu_fight_clicked)(void);
    void (*on_prefighter_info_received)(BluetoothPrefighterInfo);
} bt_delegates;

static struct {
    int device_num, browsing, invited, connected, user_checked, rematch, error;
    int delay_frame, max_reserved_frames, room_index;
    char name[64], debug[128];
    int name_size;
    unsigned char packet[PACKET_MAX][PACKET_SIZE];
    int packet_size[PACKET_MAX], sent, delivered, read;
} bt;

#define BT_SETTER(name, member) \
    void BattleCoreGameInfoInterface_SetDelegate_##name(void *func) { *(void **)&bt_delegates.member = func; }
BT_SETTER(OnErrorDialogShown, on_error_dialog_shown)
BT_SETTER(OnInvitationReceived, on_invitation_received)
BT_SETTER(OnRematchDialogShownDelegate, on_rematch_dialog_shown)
BT_SETTER(OnMenuFightClickedDelegate, on_menu_fight_clicked)
BT_SETTER(OnPrefighterInfoReceivedDelegate, on_prefighter_info_received)

#define BT_CALL(member, ...) do { if (bt_delegates.member) bt_delegates.member(__VA_ARGS__); } while (0)

void BattleCoreGameInfoInterface_Bluetooth_Initialize(void)
{
    memset(&bt, 0, sizeof bt);
    output_tty("Bluetooth_Initialize");
}

void BattleCoreGameInfoInterface_Bluetooth_Cleanup(void)
{
    memset(&bt, 0, sizeof bt);
    output_tty("Bluetooth_Cleanup");
}

void BattleCoreGameInfoInterface_Bluetooth_SetVersion(const char *version)
{
    output_tty("Bluetooth_SetVersion: %s", version);
}

void BattleCoreGameInfoInterface_Bluetooth_SetDisplayName(const char *name, int size)
{
    bt.name_size = size < 0 ? 0 : size < (int)sizeof bt.name ? size : (int)sizeof bt.name;
    memcpy(bt.name, name, bt.name_size);
}

void BattleCoreGameInfoInterface_Bluetooth_Search(void) { bt.browsing = 1; bt.device_num = 1; }
void BattleCoreGameInfoInterface_Bluetooth_GetChildDeviceList(void) { bt.device_num = 1; }
int BattleCoreGameInfoInterface_Bluetooth_GetDeviceInfoNum(void) { return bt.device_num; }

int BattleCoreGameInfoInterface_Bluetooth_StopBrowsing(void)
{
    int was_browsing = bt.browsing;
    bt.browsing = 0;
    return was_browsing;
}

const char *BattleCoreGameInfoInterface_Bluetooth_GetDeviceInfo(int index, int *size)
{
    int found = index >= 0 && index < bt.device_num;
    *size = found ? bt.name_size : 0;
    return found ? bt.name : NULL;
}

void BattleCoreGameInfoInterface_Bluetooth_SendInvitationToChild(int index)
{
    if (index < 0 || index >= bt.device_num)
        return;
    bt.invited = 1;
    BT_CALL(on_invitation_received, bt.name, bt.name_size);
}

void BattleCoreGameInfoInterface_Bluetooth_AcceptInvitation(void)
{
    bt.connected = bt.invited;
    bt.invited = 0;
}

void BattleCoreGameInfoInterface_Bluetooth_DenayInvitation(void) { bt.invited = 0; }
void BattleCoreGameInfoInterface_Bluetooth_Cancel(void) { bt.invited = 0; bt.browsing = 0; }
int BattleCoreGameInfoInterface_Bluetooth_IsConnected(void) { return bt.connected; }
int BattleCoreGameInfoInterface_Bluetooth_CheckAuth(void) { return bt.connected; }

void BattleCoreGameInfoInterface_Bluetooth_SendUserCheckPacket(void) { bt.user_checked = 1; }
int BattleCoreGameInfoInterface_Bluetooth_CheckUser(void) { return bt.user_checked; }
void BattleCoreGameInfoInterface_Bluetooth_ResetUserCheck(void) { bt.user_checked = 0; }

/* A sent packet arrives at the next Update. */
void BattleCoreGameInfoInterface_Bluetooth_SendPacket(const void *buffer, int buffer_size)
{
    if (bt.sent == PACKET_MAX || buffer_size < 0 || buffer_size > PACKET_SIZE)
        return;
    memcpy(bt.packet[bt.sent], buffer, buffer_size);
    bt.packet_size[bt.sent++] = buffer_size;
}

void BattleCoreGameInfoInterface_Bluetooth_Update(void) { bt.delivered = bt.sent; }

const void *BattleCoreGameInfoInterface_Bluetooth_GetPacket(int *result, int *size)
{
    if (bt.read == bt.delivered) {
        *result = *size = 0;
        return NULL;
    }
    const unsigned char *packet = bt.packet[bt.read];
    *result = 1;
    *size = bt.packet_size[bt.read++];
    if (bt.read == bt.sent)
        bt.read = bt.delivered = bt.sent = 0;
    return packet;
}

void BattleCoreGameInfoInterface_SendPrefighterInfo(int chara_id, int rarity, int attribute, float power, float life, int level, const int *card_type)
{
    BluetoothPrefighterInfo info = { chara_id, rarity, attribute, power, life, level, { 0 } };
    for (int i = 0; i < CARD_MAX; ++i)
        info.waza_type[i] = (short)card_type[i];
    BT_CALL(on_prefighter_info_received, info);
}

void BattleCoreGameInfoInterface_Bluetooth_SendMenuFightClickPacket(int mode)
{
    (void)mode;
    BT_CALL(on_menu_fight_clicked);
}

void BattleCoreGameInfoInterface_Bluetooth_SendRematch(int mode)
{
    (void)mode;
    bt.rematch = 1;
    BT_CALL(on_rematch_dialog_shown);
}

int BattleCoreGameInfoInterface_Bluetooth_IsRematch(void) { return bt.rematch; }
void BattleCoreGameInfoInterface_Bluetooth_OnRematchEndClicked(void) { bt.rematch = 0; }

void BattleCoreGameInfoInterface_Bluetooth_Disconnect(void)
{
    bt.connected = 0;
    bt.error = BLUETOOTH_ERROR_DISCONNECTED;
    BT_CALL(on_error_dialog_shown, bt.error);
}

void BattleCoreGameInfoInterface_Bluetooth_OnErrorDialogClicked(void) { bt.error = 0; }
void BattleCoreGameInfoInterface_Bluetooth_SetDelayFrame(int value) { bt.delay_frame = value; }
void BattleCoreGameInfoInterface_Bluetooth_SetMaxReservedFrames(int value) { bt.max_reserved_frames = value; }
void BattleCoreGameInfoInterface_Bluetooth_SetRoomIndex(int index) { bt.room_index = index; }
int BattleCoreGameInfoInterface_Bluetooth_GetStageId(void) { return game.stage_id; }

/* Line 0 is the only debug line: the settings and the error. */
const char *BattleCoreGameInfoInterface_Bluetooth_GetDebugString(int index, int *size)
{
    if (index != 0) {
        *size = 0;
        return NULL;
    }
    *size = snprintf(bt.debug, sizeof bt.debug, "delay %d, reserved frames %d, room %d, error %d",
                     bt.delay_frame, bt.max_reserved_frames, bt.room_index, bt.error);
    return bt.debug;
}
