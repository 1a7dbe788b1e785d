// Stand-in for the native simulation core snake_core that src/SnakeCore.cs P/Invokes and src/LocalServerSP.cs drives.
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <math.h>
#include <time.h>
#include <pthread.h>

#ifdef _WIN32
#define API __declspec(dllexport)
#else
#define API __attribute__((visibility("default")))
#endif
typedef uint32_t u32;
typedef uint64_t u64;
typedef struct { float x, y; } V2;

// Layouts match the Pack=1 structs of SnakeCore.cs byte for byte (64-bit pointers).
#pragma pack(push, 1)
typedef struct {
    float radius, physicsTimeStep, frameStep, collisionThreshold, initialBeanSigma, initialBeanMin, initialBeanMax;
    u32 initialBeanCount, scoreWidthCount, scoreLengthCount, widthViewCount, widthRotateNormalCount, widthRotateFastCount;
    const V2 *scoreWidth, *scoreLength, *widthView, *widthRotateNormal, *widthRotateFast;
    float linearSpeedNormal, linearSpeedFast, linearAccelartion, linearDeccelartion, devourBase, devourScale, devourDegree;
    int32_t headTestStart;
    float headTestEndFactor, baseScore, scoreScale, dieScoreBase, dieScorePercent, dieScoreCountRatio, dieScoreVisualScale,
          dieScoreRandOffset, accelarateScoreLost, accelarateScoreInterval, accelarateScoreRatio;
    int32_t killBeanCount, killBeanMaxPoint;
    float killBeanScoreRatio;
    int32_t compensateBeanCount;
    float compensateBeanThreshold, compensateBeanDistance, compensateBeanRadius, compensateBeanInterval,
          aiAccelarateMinScore, aiKillMinScore;
} SceneParams;
typedef struct { u32 initialBeanCount; float compensateBeanThreshold; } SceneAdjustableParams;
typedef struct {
    u32 id, rank, skinID;
    V2 head, speed;
    float score, width, length;
    int32_t inTeamNum, continueKillCount, totalKillCount, accelarating;
    u32 lastKillerID;
} SlitherInfo;
#pragma pack(pop)
_Static_assert(sizeof(SceneParams) == 208, "SceneParams layout");
_Static_assert(sizeof(SlitherInfo) == 60, "SlitherInfo layout");

#define MAXVIEW 64
#define MAXSCENE 256
#define SEG 0.5f        // spacing of body points
#define KILL_DELAY 0.3f // kill beans are seen spawned before the killer takes them
#define STREAK 10.0f    // seconds between kills that keep a kill streak

typedef struct { V2 *k; u32 n; } Curve;
typedef struct { u32 id, eater; V2 pos; float vis, real, eatT; u64 known; } Bean; // known: one bit per view slot
typedef struct { u32 bean, slither; int kill; } Devour;
typedef struct Slither {
    u32 id, skin, rank, killer;
    int ai, level, alive, accel, wantAccel, cont, total, n, cap, die;
    float score, minScore, width, length, er, speed, accT, thinkT, killT, deadT; // er: eating reach
    V2 dir, target, lo, hi, *pt; // pt[0] is the head
    struct Slither *dieBy;
} Slither;
typedef struct { u32 id, player; V2 center; u64 lastHead, lastBody; Devour *dv; int ndv, cdv; } View;
typedef struct {
    u32 id, nextBean, nextAI, nextView;
    SceneParams p;
    Curve cw, cl, cv, crn, crf;
    Bean *b; int nb, cb;
    Slither **s, **rk; int ns, cs; // rk: live slithers by rank
    View v[MAXVIEW];
    float time, compT;
    u64 step, rankStep, mapStep, rng;
} Scene;

static Scene *g_scenes[MAXSCENE];
static u32 g_nextScene;
static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static __thread char g_stat[128]; // QueryPerformanceStat text of the last UpdateScene on this thread

static Scene *scene(u32 id)
{
    Scene *r = 0;
    pthread_mutex_lock(&g_lock);
    for (int i = 0; id && i < MAXSCENE; i++) if (g_scenes[i] && g_scenes[i]->id == id) r = g_scenes[i];
    pthread_mutex_unlock(&g_lock);
    return r;
}
static float frand(Scene *S)
{
    S->rng ^= S->rng >> 12; S->rng ^= S->rng << 25; S->rng ^= S->rng >> 27;
    return (float)((S->rng * 2685821657736338717ULL) >> 40) / 16777216.0f;
}
static V2 v2(float x, float y) { V2 r = { x, y }; return r; }
static float len2(V2 a) { return a.x * a.x + a.y * a.y; }
static V2 sub(V2 a, V2 b) { return v2(a.x - b.x, a.y - b.y); }
static V2 norm(V2 a, V2 def) { float l = sqrtf(len2(a)); return l > 1e-6f ? v2(a.x / l, a.y / l) : def; }
static float R(Scene *S) { return S->p.radius > 0 ? S->p.radius : 50; }
static V2 center(Scene *S) { return v2(R(S), R(S)); }
static V2 randIn(Scene *S, V2 c, float r)
{
    float a = frand(S) * 6.2831853f, d = r * sqrtf(frand(S));
    return v2(c.x + cosf(a) * d, c.y + sinf(a) * d);
}
static V2 clampIn(Scene *S, V2 p, float margin)
{
    V2 c = center(S), d = sub(p, c);
    float r = R(S) - margin, l = sqrtf(len2(d));
    return l > r && l > 0 ? v2(c.x + d.x / l * r, c.y + d.y / l * r) : p;
}
static float ev(const Curve *c, float t, float def) // linear interpolation over {time,value} keys
{
    if (!c->n) return def;
    if (t <= c->k[0].x) return c->k[0].y;
    for (u32 i = 1; i < c->n; i++)
        if (t < c->k[i].x) { V2 a = c->k[i - 1], b = c->k[i]; return a.y + (b.y - a.y) * (t - a.x) / (b.x - a.x); }
    return c->k[c->n - 1].y;
}
static void copyCurve(Curve *c, const V2 *k, u32 n)
{
    c->n = k ? n : 0;
    c->k = c->n ? malloc(n * sizeof(V2)) : 0;
    if (c->n) memcpy(c->k, k, n * sizeof(V2));
}
static void *grow(void *p, int *cap, int need, size_t sz)
{
    if (need <= *cap) return p;
    *cap = need * 2 + 16;
    return realloc(p, *cap * sz);
}

// ---- beans ----
static int addBean(Scene *S, V2 pos, float vis, float real)
{
    S->b = grow(S->b, &S->cb, S->nb + 1, sizeof(Bean));
    Bean *b = &S->b[S->nb];
    memset(b, 0, sizeof(*b));
    if (!++S->nextBean) ++S->nextBean;
    b->id = S->nextBean; b->pos = clampIn(S, pos, 0.1f); b->vis = vis; b->real = real;
    return S->nb++;
}
static float beanValue(Scene *S)
{
    float lo = S->p.initialBeanMin, hi = S->p.initialBeanMax, v;
    if (hi <= 0) return 1;
    if (S->p.initialBeanSigma > 0) { // normal around the middle, kept inside min..max
        float u = frand(S) + 1e-7f, w = frand(S);
        v = (lo + hi) * 0.5f + S->p.initialBeanSigma * sqrtf(-2 * logf(u)) * cosf(6.2831853f * w);
        return v < lo ? lo : v > hi ? hi : v;
    }
    return lo + (hi - lo) * frand(S);
}
static void randomBean(Scene *S, V2 c, float r) { float v = beanValue(S); addBean(S, randIn(S, c, r), v, v); }
static void eat(Scene *S, int i, Slither *s, int kill)
{
    Bean *b = &S->b[i];
    s->score += b->real;
    for (int k = 0; k < MAXVIEW; k++) {
        View *v = &S->v[k];
        if (!v->id || !(b->known >> k & 1)) continue; // only views that were shown the bean hear of it
        v->dv = grow(v->dv, &v->cdv, v->ndv + 1, sizeof(Devour));
        Devour d = { b->id, s->id, kill };
        v->dv[v->ndv++] = d;
    }
    S->b[i] = S->b[--S->nb];
}

// ---- slithers ----
static Slither *slither(Scene *S, u32 id)
{
    for (int i = 0; i < S->ns; i++) if (S->s[i]->id == id) return S->s[i];
    return 0;
}
static void setSize(Scene *S, Slither *s)
{
    s->width = ev(&S->cw, s->score, 1);
    s->length = ev(&S->cl, s->score, 4 + s->score);
    s->er = S->p.devourBase + S->p.devourScale * powf(s->width, S->p.devourDegree != 0 ? S->p.devourDegree : 1);
    if (s->er < s->width * 0.5f) s->er = s->width * 0.5f;
    int n = (int)(s->length / SEG) + 1;
    if (n < 2) n = 2;
    s->pt = grow(s->pt, &s->cap, n, sizeof(V2));
    for (int i = s->n; i < n; i++) s->pt[i] = s->pt[i - 1]; // new tail points unfold as the body moves
    s->n = n;
    s->lo = s->hi = s->pt[0];
    for (int i = 1; i < n; i++) {
        V2 q = s->pt[i];
        s->lo = v2(fminf(s->lo.x, q.x), fminf(s->lo.y, q.y));
        s->hi = v2(fmaxf(s->hi.x, q.x), fmaxf(s->hi.y, q.y));
    }
    float h = s->width * 0.5f;
    s->lo.x -= h; s->lo.y -= h; s->hi.x += h; s->hi.y += h;
}
static void spawn(Scene *S, Slither *s, float score, u32 skin, V2 pos, V2 dir)
{
    s->score = s->minScore = score; s->skin = skin;
    s->dir = s->target = norm(dir, v2(1, 0));
    s->alive = 1; s->killer = 0; s->cont = s->total = 0; s->accel = s->wantAccel = 0;
    s->accT = s->thinkT = s->deadT = 0; s->killT = STREAK;
    s->speed = S->p.linearSpeedNormal > 0 ? S->p.linearSpeedNormal : 4;
    s->n = 1; s->pt = grow(s->pt, &s->cap, 1, sizeof(V2)); s->pt[0] = pos;
    setSize(S, s);
    for (int i = 1; i < s->n; i++) s->pt[i] = v2(pos.x - s->dir.x * SEG * i, pos.y - s->dir.y * SEG * i);
    setSize(S, s);
}
static Slither *newSlither(Scene *S, u32 id)
{
    Slither *s = calloc(1, sizeof(Slither));
    s->id = id;
    S->s = grow(S->s, &S->cs, S->ns + 1, sizeof(Slither *));
    S->s[S->ns++] = s;
    S->rk = realloc(S->rk, S->cs * sizeof(Slither *));
    return s;
}
static void freeSlither(Scene *S, int i)
{
    free(S->s[i]->pt); free(S->s[i]);
    S->s[i] = S->s[--S->ns];
}
static float segDist2(V2 p, V2 a, V2 b)
{
    V2 ab = sub(b, a), ap = sub(p, a);
    float l = len2(ab), t = l > 0 ? (ap.x * ab.x + ap.y * ab.y) / l : 0;
    t = t < 0 ? 0 : t > 1 ? 1 : t;
    return len2(v2(ap.x - ab.x * t, ap.y - ab.y * t));
}
// First other live slither whose body passes within r (plus its half width) of p.
static Slither *bodyHit(Scene *S, V2 p, float r, Slither *except)
{
    float thr = S->p.collisionThreshold > 0 ? S->p.collisionThreshold : 1;
    for (int i = 0; i < S->ns; i++) {
        Slither *o = S->s[i];
        if (!o->alive || o == except) continue;
        float d = (r + o->width * 0.5f) * thr;
        if (p.x < o->lo.x - r || p.y < o->lo.y - r || p.x > o->hi.x + r || p.y > o->hi.y + r) continue;
        for (int j = 0; j + 1 < o->n; j++) if (segDist2(p, o->pt[j], o->pt[j + 1]) < d * d) return o;
    }
    return 0;
}
static void think(Scene *S, Slither *s) // AI: beans, the edge, bodies, and from Level4 (3) on, cutting off heads
{
    V2 h = s->pt[0], c = center(S);
    float look = 6 + 3 * s->level, best = 1e30f, rt = s->speed / (ev(&S->crn, s->width, 180) * 0.0174533f);
    V2 l = v2(-s->dir.y * rt, s->dir.x * rt);
    int chase = 0, found = 0;
    for (int i = 0; i < S->nb; i++) {
        Bean *b = &S->b[i];
        V2 d = sub(b->pos, h);
        float d2 = len2(d);
        // Beans inside either turning circle can't be reached without circling forever.
        if (b->eater || d2 > look * look || len2(sub(d, l)) < rt * rt || len2(v2(d.x + l.x, d.y + l.y)) < rt * rt) continue;
        float sc = d2 / (b->real + 0.01f);
        if (sc < best) { best = sc; s->target = norm(sub(b->pos, h), s->dir); found = 1; }
    }
    if (s->level >= 3 && s->score >= S->p.aiKillMinScore) {
        for (int i = 0; i < S->ns; i++) {
            Slither *o = S->s[i];
            if (o == s || !o->alive || len2(sub(o->pt[0], h)) > look * look) continue;
            V2 aim = v2(o->pt[0].x + o->dir.x * (2 + o->width), o->pt[0].y + o->dir.y * (2 + o->width));
            s->target = norm(sub(aim, h), s->dir); chase = 1;
            break;
        }
    }
    if (!found && !chase && frand(S) < 0.3f) { // wander
        float a = (frand(S) - 0.5f) * 2;
        s->target = v2(s->dir.x * cosf(a) - s->dir.y * sinf(a), s->dir.x * sinf(a) + s->dir.y * cosf(a));
    }
    if (len2(sub(h, c)) > (R(S) - 4) * (R(S) - 4)) s->target = norm(sub(c, h), s->dir);
    if (s->level >= 1) { // look ahead along the target and turn aside from bodies
        float ahead = 1.5f + s->level * 0.5f + s->width;
        V2 t = s->target, cand[3] = { t, v2(-t.y, t.x), v2(t.y, -t.x) };
        for (int i = 0; i < 3; i++) {
            V2 d = cand[i], p1 = v2(h.x + d.x * ahead * 0.5f, h.y + d.y * ahead * 0.5f), p2 = v2(h.x + d.x * ahead, h.y + d.y * ahead);
            if (!bodyHit(S, p1, s->width, s) && !bodyHit(S, p2, s->width, s)) { s->target = d; break; }
        }
    }
    s->wantAccel = (chase || (s->level >= 2 && found && best > 25)) && s->score > S->p.aiAccelarateMinScore;
}
static void move(Scene *S, Slither *s, float h)
{
    SceneParams *P = &S->p;
    float normal = P->linearSpeedNormal > 0 ? P->linearSpeedNormal : 4, fast = P->linearSpeedFast > 0 ? P->linearSpeedFast : normal * 2;
    s->accel = s->wantAccel && s->score > s->minScore;
    // Turn toward the target, at the width curve's rate in degrees per second.
    float rate = ev(s->accel ? &S->crf : &S->crn, s->width, 180) * 0.0174533f * h;
    float a = atan2f(s->dir.y, s->dir.x), d = atan2f(s->target.y, s->target.x) - a;
    while (d > 3.1415927f) d -= 6.2831853f;
    while (d < -3.1415927f) d += 6.2831853f;
    a += d > rate ? rate : d < -rate ? -rate : d;
    s->dir = v2(cosf(a), sinf(a));
    float ts = s->accel ? fast : normal, acc = ts > s->speed ? P->linearAccelartion : P->linearDeccelartion;
    if (acc <= 0 || fabsf(ts - s->speed) <= acc * h) s->speed = ts;
    else s->speed += ts > s->speed ? acc * h : -acc * h;
    if (s->accel) { // accelerating costs score, dropped as a bean at the tail
        float iv = P->accelarateScoreInterval > 0 ? P->accelarateScoreInterval : 0.1f;
        for (s->accT += h; s->accT >= iv; s->accT -= iv) {
            float lose = P->accelarateScoreLost + s->score * P->accelarateScoreRatio;
            if (lose > s->score - s->minScore) lose = s->score - s->minScore;
            if (lose <= 0) break;
            s->score -= lose;
            addBean(S, s->pt[s->n - 1], lose, lose);
        }
    } else s->accT = 0;
    s->pt[0].x += s->dir.x * s->speed * h;
    s->pt[0].y += s->dir.y * s->speed * h;
    for (int i = 1; i < s->n; i++) { // each point follows the one before at SEG
        V2 dd = sub(s->pt[i - 1], s->pt[i]);
        float l = sqrtf(len2(dd));
        if (l > SEG) s->pt[i] = v2(s->pt[i - 1].x - dd.x / l * SEG, s->pt[i - 1].y - dd.y / l * SEG);
    }
    setSize(S, s);
    s->killT += h;
}
static void die(Scene *S, Slither *s, Slither *k)
{
    SceneParams *P = &S->p;
    s->alive = 0; s->accel = 0; s->deadT = 0; s->killer = k ? k->id : 0;
    if (k) { k->cont = k->killT < STREAK ? k->cont + 1 : 1; k->total++; k->killT = 0; }
    // The body turns into beans spread along it.
    float pct = P->dieScorePercent > 1 ? P->dieScorePercent / 100 : P->dieScorePercent > 0 ? P->dieScorePercent : 0.5f;
    float total = P->dieScoreBase + s->score * pct;
    int c = P->dieScoreCountRatio > 0 ? (int)(s->score * P->dieScoreCountRatio) + 1 : s->n / 2;
    if (c > s->n) c = s->n;
    if (c > 256) c = 256;
    if (c < 1 || total <= 0) return;
    float per = total / c, vis = per * (P->dieScoreVisualScale > 0 ? P->dieScoreVisualScale : 1);
    float off = P->dieScoreRandOffset > 0 ? P->dieScoreRandOffset : s->width * 0.5f;
    float kr = P->killBeanScoreRatio > 0 ? P->killBeanScoreRatio : 1, kgot = 0;
    for (int i = 0; i < c; i++) {
        int j = addBean(S, randIn(S, s->pt[i * s->n / c], off), vis, per);
        // The killer takes the first killBeanCount of them, up to killBeanMaxPoint score.
        if (k && k->alive && !k->die && i < P->killBeanCount && (P->killBeanMaxPoint <= 0 || kgot < P->killBeanMaxPoint)) {
            Bean *b = &S->b[j];
            b->real = per * kr;
            if (P->killBeanMaxPoint > 0 && kgot + b->real > P->killBeanMaxPoint) b->real = P->killBeanMaxPoint - kgot;
            kgot += b->real; b->eater = k->id; b->eatT = KILL_DELAY;
        }
    }
}
static void stepScene(Scene *S, float h)
{
    for (int i = 0; i < S->ns; i++) {
        Slither *s = S->s[i];
        if (!s->alive) continue;
        if (s->ai && (s->thinkT -= h) <= 0) { think(S, s); s->thinkT = 0.25f - 0.04f * s->level; }
        move(S, s, h);
    }
    V2 c = center(S);
    float r2 = R(S) * R(S);
    for (int i = 0; i < S->ns; i++) { // leaving the circle or touching another body kills
        Slither *s = S->s[i];
        s->die = 0;
        if (!s->alive) continue;
        if (len2(sub(s->pt[0], c)) > r2) { s->die = 1; s->dieBy = 0; }
        else if ((s->dieBy = bodyHit(S, s->pt[0], s->width * 0.5f, s))) s->die = 1;
    }
    for (int i = 0; i < S->ns; i++) if (S->s[i]->die) die(S, S->s[i], S->s[i]->dieBy);
    for (int i = S->nb - 1; i >= 0; i--) {
        Bean *b = &S->b[i];
        if (b->eater) {
            if ((b->eatT -= h) > 0) continue;
            Slither *k = slither(S, b->eater);
            if (k && k->alive) eat(S, i, k, 1); else b->eater = 0;
            continue;
        }
        for (int j = 0; j < S->ns; j++) {
            Slither *s = S->s[j];
            if (s->alive && len2(sub(b->pos, s->pt[0])) < s->er * s->er) { eat(S, i, s, 0); break; }
        }
    }
    for (int i = S->ns - 1; i >= 0; i--) {
        Slither *s = S->s[i];
        if (!s->alive && s->ai && (s->deadT += h) > 5) freeSlither(S, i); // dead AI are kept a while for GetSlitherInfo
        else if (s->alive && s->killT > STREAK) s->cont = 0;
    }
}
static int byScore(const void *a, const void *b)
{
    float x = (*(Slither *const *)a)->score, y = (*(Slither *const *)b)->score;
    return x < y ? 1 : x > y ? -1 : 0;
}
static u32 ranked(Scene *S) // fills rk with the live slithers, best score first, and sets rank
{
    int n = 0;
    for (int i = 0; i < S->ns; i++) if (S->s[i]->alive) S->rk[n++] = S->s[i];
    if (n) qsort(S->rk, n, sizeof(Slither *), byScore);
    for (int i = 0; i < n; i++) S->rk[i]->rank = i + 1;
    return n;
}

// ---- exports: scene ----
API u32 CreateScene(const SceneParams *p)
{
    Scene *S = calloc(1, sizeof(Scene));
    S->p = *p;
    if (S->p.initialBeanCount > 100000) S->p.initialBeanCount = 100000;
    S->nextAI = 1000000;
    S->rankStep = S->mapStep = (u64)-1;
    pthread_mutex_lock(&g_lock);
    if (!++g_nextScene) ++g_nextScene;
    S->id = g_nextScene;
    S->rng = 0x9E3779B97F4A7C15ULL ^ ((u64)time(0) << 16) ^ S->id;
    int i = 0;
    while (i < MAXSCENE && g_scenes[i]) i++;
    if (i < MAXSCENE) g_scenes[i] = S;
    pthread_mutex_unlock(&g_lock);
    if (i == MAXSCENE) { free(S); return 0; }
    copyCurve(&S->cw, p->scoreWidth, p->scoreWidthCount); // the caller's arrays live only until it stops
    copyCurve(&S->cl, p->scoreLength, p->scoreLengthCount);
    copyCurve(&S->cv, p->widthView, p->widthViewCount);
    copyCurve(&S->crn, p->widthRotateNormal, p->widthRotateNormalCount);
    copyCurve(&S->crf, p->widthRotateFast, p->widthRotateFastCount);
    for (u32 k = 0; k < S->p.initialBeanCount; k++) randomBean(S, center(S), R(S));
    return S->id;
}
API void DeleteAllBeans(u32 sc) { Scene *S = scene(sc); if (S) S->nb = 0; }
static void clearSlithers(Scene *S)
{
    while (S->ns) freeSlither(S, S->ns - 1);
    for (int i = 0; i < S->nb; i++) S->b[i].eater = 0;
}
API void DeleteAllSlithers(u32 sc) { Scene *S = scene(sc); if (S) clearSlithers(S); }
API void DeleteScene(u32 sc)
{
    Scene *S = scene(sc);
    if (!S) return;
    pthread_mutex_lock(&g_lock);
    for (int i = 0; i < MAXSCENE; i++) if (g_scenes[i] == S) g_scenes[i] = 0;
    pthread_mutex_unlock(&g_lock);
    clearSlithers(S);
    for (int i = 0; i < MAXVIEW; i++) free(S->v[i].dv);
    free(S->s); free(S->rk); free(S->b);
    free(S->cw.k); free(S->cl.k); free(S->cv.k); free(S->crn.k); free(S->crf.k);
    free(S);
}
API void AdjustSceneParams(u32 sc, const SceneAdjustableParams *a)
{
    Scene *S = scene(sc);
    if (!S) return;
    S->p.initialBeanCount = a->initialBeanCount > 100000 ? 100000 : a->initialBeanCount;
    S->p.compensateBeanThreshold = a->compensateBeanThreshold;
    while ((u32)S->nb < S->p.initialBeanCount) randomBean(S, center(S), R(S));
}
// time is absolute seconds; the scene steps by the difference from the previous call.
API void UpdateScene(u32 sc, float t)
{
    Scene *S = scene(sc);
    if (!S) return;
    struct timespec t0, t1;
    clock_gettime(CLOCK_MONOTONIC, &t0);
    float dt = t - S->time;
    S->time = t;
    if (dt <= 0) return;
    if (dt > 1) dt = 1;
    float h = S->p.physicsTimeStep > 0 ? S->p.physicsTimeStep : 1 / 60.0f;
    int n = (int)ceilf(dt / h);
    if (n > 60) n = 60;
    for (int i = 0; i < n; i++) stepScene(S, dt / n);
    // Top up beans in clusters while there are fewer than the threshold (a fraction of initialBeanCount, or a count above 1).
    float iv = S->p.compensateBeanInterval > 0 ? S->p.compensateBeanInterval : 1, thr = S->p.compensateBeanThreshold;
    if ((S->compT += dt) >= iv) {
        S->compT = 0;
        if (S->nb < (thr <= 1 ? thr * S->p.initialBeanCount : thr)) {
            V2 c = randIn(S, center(S), R(S) * 0.9f);
            if (S->p.compensateBeanDistance > 0 && S->ns) {
                Slither *s = S->s[(int)(frand(S) * S->ns) % S->ns];
                if (s->alive) c = randIn(S, s->pt[0], S->p.compensateBeanDistance);
            }
            int cnt = S->p.compensateBeanCount > 0 ? S->p.compensateBeanCount : 20;
            for (int i = 0; i < cnt; i++) randomBean(S, c, S->p.compensateBeanRadius > 0 ? S->p.compensateBeanRadius : 3);
        }
    }
    ranked(S);
    S->step++;
    clock_gettime(CLOCK_MONOTONIC, &t1);
    snprintf(g_stat, sizeof g_stat, "Core Update:%.2fms Steps:%d Slithers:%d\n",
             (t1.tv_sec - t0.tv_sec) * 1e3 + (t1.tv_nsec - t0.tv_nsec) / 1e6, n, S->ns);
}

// ---- exports: slithers, beans, counts ----
API u32 CreateSlitherAI(u32 sc, float score, u32 skin, int level, const V2 *pos, const V2 *dir)
{
    Scene *S = scene(sc);
    if (!S) return 0;
    u32 id;
    do id = ++S->nextAI; while (!id || slither(S, id));
    Slither *s = newSlither(S, id);
    s->ai = 1; s->level = level < 0 ? 0 : level > 4 ? 4 : level;
    spawn(S, s, score, skin, *pos, *dir);
    ranked(S);
    return id;
}
API int CreateSlitherPlayer(u32 sc, u32 pid, float score, u32 skin, const V2 *pos, const V2 *dir)
{
    Scene *S = scene(sc);
    if (!S) return 0;
    Slither *s = slither(S, pid);
    if (s && s->alive) return 0;
    if (!s) s = newSlither(S, pid);
    s->ai = 0;
    spawn(S, s, score, skin, *pos, *dir);
    ranked(S);
    return 1;
}
API void SetSlitherPlayerCmd(u32 sc, u32 pid, const V2 *dir, int accel)
{
    Scene *S = scene(sc);
    Slither *s = S ? slither(S, pid) : 0;
    if (!s || !s->alive) return;
    s->target = norm(*dir, s->target);
    s->wantAccel = accel != 0;
}
static float clearance(Scene *S, V2 p) // distance from p to the nearest live body
{
    float best = 1e30f;
    for (int i = 0; i < S->ns; i++) {
        Slither *o = S->s[i];
        if (!o->alive) continue;
        for (int j = 0; j < o->n; j++) {
            float d = sqrtf(len2(sub(p, o->pt[j]))) - o->width * 0.5f;
            if (d < best) best = d;
        }
    }
    return best;
}
// optimal (0,0) means anywhere; outsideFirst then tries rings from the edge inward.
API int FindBestFitPosition(u32 sc, float empty, int tries, int outside, const V2 *opt, V2 *out)
{
    Scene *S = scene(sc);
    V2 o = *opt;
    if (!S) { *out = o; return 0; }
    int any = o.x == 0 && o.y == 0;
    float margin = empty < R(S) * 0.5f ? empty : R(S) * 0.5f, bestD = -1e30f;
    V2 best = center(S);
    if (tries < 1) tries = 1;
    for (int i = 0; i < tries; i++) {
        V2 p;
        if (!any) p = i ? randIn(S, o, empty * (i + 1)) : o;
        else if (outside) {
            float a = frand(S) * 6.2831853f, r = R(S) * (0.8f - 0.6f * i / tries);
            p = v2(R(S) + cosf(a) * r, R(S) + sinf(a) * r);
        } else p = randIn(S, center(S), R(S) * 0.8f);
        p = clampIn(S, p, margin);
        float d = clearance(S, p);
        if (d > bestD) { bestD = d; best = p; }
        if (d >= empty) break;
    }
    *out = best;
    return bestD >= empty;
}
API int GetSlitherInfo(u32 sc, u32 id, SlitherInfo *o)
{
    Scene *S = scene(sc);
    Slither *s = S ? slither(S, id) : 0;
    if (!s) return 0;
    memset(o, 0, sizeof(*o));
    o->id = s->id; o->rank = s->rank; o->skinID = s->skin; o->head = s->pt[0];
    if (s->alive) o->speed = v2(s->dir.x * s->speed, s->dir.y * s->speed);
    o->score = s->score; o->width = s->width; o->length = s->length;
    o->continueKillCount = s->cont; o->totalKillCount = s->total; o->accelarating = s->accel;
    o->lastKillerID = s->killer;
    return 1;
}
API void GenerateBean(u32 sc, const V2 *pos, float vis, float real) { Scene *S = scene(sc); if (S) addBean(S, *pos, vis, real); }
API int IsPlayerAlive(u32 sc, u32 pid) { Scene *S = scene(sc); Slither *s = S ? slither(S, pid) : 0; return s && s->alive; }
API u32 GetBeanCount(u32 sc) { Scene *S = scene(sc); return S ? (u32)S->nb : 0; }
static u32 countAlive(u32 sc, int ai, int level)
{
    Scene *S = scene(sc);
    u32 n = 0;
    for (int i = 0; S && i < S->ns; i++)
        n += S->s[i]->alive && S->s[i]->ai == ai && (level < 0 || S->s[i]->level == level);
    return n;
}
API u32 GetAICount(u32 sc) { return countAlive(sc, 1, -1); }
API u32 GetPlayerCount(u32 sc) { return countAlive(sc, 0, -1); }
// Live AI of that level and their summed score.
API void QueryAILevelInfo(u32 sc, int level, int *count, int *score)
{
    Scene *S = scene(sc);
    float sum = 0;
    for (int i = 0; S && i < S->ns; i++)
        if (S->s[i]->alive && S->s[i]->ai && S->s[i]->level == level) sum += S->s[i]->score;
    *count = (int)countAlive(sc, 1, level);
    *score = (int)sum;
}
API const char *QueryPerformanceStat(void) { return g_stat; }

// ---- sync bodies, LightNet binary format (little-endian) ----
typedef struct { uint8_t *b; u32 n, max; } W;
static int room(W *w, u32 k) { return w->n + k <= w->max; }
static void put(W *w, const void *p, u32 k) { if (room(w, k)) memcpy(w->b + w->n, p, k); w->n += k; }
static void pu32(W *w, u32 v) { put(w, &v, 4); }
static void pf(W *w, float v) { put(w, &v, 4); }
static void pu16(W *w, int v) { uint16_t q = (uint16_t)v; put(w, &q, 2); }
static void pu8(W *w, int v) { uint8_t q = (uint8_t)v; put(w, &q, 1); }
static void pU16(W *w, float v, float s) { float t = v / s; pu16(w, (int)lrintf((t < 0 ? 0 : t > 1 ? 1 : t) * 65535)); } // PackFloatAsUInt16(s)
static void pI16(W *w, float v, float s) { float t = v / s; pu16(w, (int)lrintf((t < -1 ? -1 : t > 1 ? 1 : t) * 32767)); } // PackFloatAsInt16(s)
static void pPos(W *w, V2 p) { pU16(w, p.x, 200); pU16(w, p.y, 200); }
static void setCount(W *w, u32 at, u32 n) { memcpy(w->b + at, &n, 4); }

API u32 CreateView(u32 sc, u32 pid)
{
    Scene *S = scene(sc);
    if (!S) return 0;
    for (int k = 0; k < MAXVIEW; k++) {
        View *v = &S->v[k];
        if (v->id) continue;
        if (!++S->nextView) ++S->nextView;
        v->id = S->nextView; v->player = pid; v->center = center(S); v->ndv = 0;
        v->lastHead = v->lastBody = (u64)-1;
        for (int i = 0; i < S->nb; i++) S->b[i].known &= ~(1ULL << k);
        return v->id;
    }
    return 0;
}
static View *view(u32 sc, u32 vid, Scene **out)
{
    Scene *S = vid ? scene(sc) : 0;
    for (int k = 0; S && k < MAXVIEW; k++) if (S->v[k].id == vid) { *out = S; return &S->v[k]; }
    return 0;
}
API void DeleteView(u32 sc, u32 vid)
{
    Scene *S;
    View *v = view(sc, vid, &S);
    if (v) v->id = 0;
}
// The box around the view player's head (or where it was last seen), sized by the widthView curve.
static void box(Scene *S, View *v, V2 *lo, V2 *hi)
{
    Slither *s = slither(S, v->player);
    if (s) v->center = s->pt[0];
    float half = ev(&S->cv, s ? s->width : 1, 10) * 2 + 2;
    *lo = v2(v->center.x - half, v->center.y - half);
    *hi = v2(v->center.x + half, v->center.y + half);
}
static int inBox(V2 p, V2 lo, V2 hi) { return p.x >= lo.x && p.y >= lo.y && p.x <= hi.x && p.y <= hi.y; }
static int seen(Slither *s, V2 lo, V2 hi) { return s->alive && s->lo.x <= hi.x && s->lo.y <= hi.y && s->hi.x >= lo.x && s->hi.y >= lo.y; }
// BeanInfo[] of the beans in the box that the view has not been shown yet (refresh: all of them, after forgetting).
static u32 beans(u32 sc, u32 vid, uint8_t *buf, u32 max, int refresh)
{
    Scene *S;
    View *v = view(sc, vid, &S);
    if (!v || max < 4) return 0;
    u64 bit = 1ULL << (v - S->v);
    V2 lo, hi;
    box(S, v, &lo, &hi);
    W w = { buf, 4, max };
    u32 n = 0;
    for (int i = 0; i < S->nb; i++) {
        Bean *b = &S->b[i];
        if (refresh) b->known &= ~bit;
        if ((b->known & bit) || !inBox(b->pos, lo, hi) || !room(&w, 12)) continue;
        pu32(&w, b->id); pPos(&w, b->pos); pf(&w, b->vis);
        b->known |= bit; n++;
    }
    if (!n && !refresh) return 0;
    setCount(&w, 0, n);
    return w.n;
}
API u32 QueryPlayerBeanSpawnData(u32 sc, u32 vid, uint8_t *buf, u32 max) { return beans(sc, vid, buf, max, 0); }
API u32 QueryPlayerBeanRefreshData(u32 sc, u32 vid, uint8_t *buf, u32 max) { return beans(sc, vid, buf, max, 1); }
// RpcBeanDevoured of the pending devours with this kill flag (kill: beans a killer takes from its victim).
API u32 QueryPlayerBeanDevouredData(u32 sc, u32 vid, int kill, uint8_t *buf, u32 max)
{
    Scene *S;
    View *v = view(sc, vid, &S);
    if (!v || max < 9) return 0;
    u32 n = 0, cap = (max - 9) / 8;
    for (int i = 0; i < v->ndv; i++) n += (v->dv[i].kill != 0) == (kill != 0);
    if (n > cap) n = cap;
    if (!n) return 0;
    buf[0] = kill != 0;
    memcpy(buf + 1, &n, 4);
    memcpy(buf + 5 + 4 * n, &n, 4);
    u32 k = 0;
    int j = 0;
    for (int i = 0; i < v->ndv; i++) {
        Devour d = v->dv[i];
        if (k < n && (d.kill != 0) == (kill != 0)) {
            memcpy(buf + 5 + 4 * k, &d.bean, 4);
            memcpy(buf + 9 + 4 * n + 4 * k++, &d.slither, 4);
        } else v->dv[j++] = d;
    }
    v->ndv = j;
    return 9 + 8 * n;
}
// RpcSlitherHeadSync: live slithers in the box, then the view player's SlitherPlayerInfo. Nothing new until the scene steps.
API u32 QueryPlayerHeadSyncData(u32 sc, u32 vid, uint8_t *buf, u32 max)
{
    Scene *S;
    View *v = view(sc, vid, &S);
    if (!v || max < 16 || v->lastHead == S->step) return 0;
    v->lastHead = S->step;
    V2 lo, hi;
    box(S, v, &lo, &hi);
    W w = { buf, 4, max - 12 };
    u32 n = 0;
    for (int i = 0; i < S->ns; i++) {
        Slither *s = S->s[i];
        if (!seen(s, lo, hi) || !room(&w, 19)) continue;
        pu32(&w, s->id); pU16(&w, s->width, 20); pf(&w, 0); pu8(&w, s->accel);
        pI16(&w, s->dir.x * s->speed, 10); pI16(&w, s->dir.y * s->speed, 10); pPos(&w, s->pt[0]);
        n++;
    }
    setCount(&w, 0, n);
    w.max = max;
    Slither *p = slither(S, v->player);
    pu16(&w, p ? p->skin : 0); pu16(&w, p ? p->rank : 0); pu16(&w, p ? p->cont : 0); pu16(&w, p ? p->total : 0);
    pf(&w, p ? p->score : 0);
    return w.n;
}
// RpcSlitherBodySync: the points (head first) of the live slithers in the box.
API u32 QueryPlayerBodySyncData(u32 sc, u32 vid, uint8_t *buf, u32 max)
{
    Scene *S;
    View *v = view(sc, vid, &S);
    if (!v || max < 4 || v->lastBody == S->step) return 0;
    v->lastBody = S->step;
    V2 lo, hi;
    box(S, v, &lo, &hi);
    W w = { buf, 4, max };
    u32 n = 0;
    for (int i = 0; i < S->ns; i++) {
        Slither *s = S->s[i];
        if (!seen(s, lo, hi) || !room(&w, 8 + 4 * s->n)) continue;
        pu32(&w, s->id); pu32(&w, s->n);
        for (int j = 0; j < s->n; j++) pPos(&w, s->pt[j]);
        n++;
    }
    setCount(&w, 0, n);
    return w.n;
}
// RpcRankSync: the top count by score, and the number of live slithers. Nothing new until the scene steps.
API u32 QueryRankSyncData(u32 sc, u32 count, uint8_t *buf, u32 max)
{
    Scene *S = scene(sc);
    if (!S || max < 8 || S->rankStep == S->step) return 0;
    S->rankStep = S->step;
    Slither **r = S->rk;
    u32 all = ranked(S), n = all < count ? all : count;
    if (n > (max - 8) / 12) n = (max - 8) / 12;
    W w = { buf, 0, max };
    pu32(&w, n);
    for (u32 i = 0; i < n; i++) { pu32(&w, r[i]->id); pf(&w, r[i]->score); pu32(&w, 1); }
    pu32(&w, all);
    return w.n;
}
// RpcMiniMapSync: heads of the top count in slithers; the four team arrays stay empty.
API u32 QueryMiniMapSyncData(u32 sc, u32 count, uint8_t *buf, u32 max)
{
    Scene *S = scene(sc);
    if (!S || max < 20 || S->mapStep == S->step) return 0;
    S->mapStep = S->step;
    Slither **r = S->rk;
    u32 n = ranked(S);
    if (n > count) n = count;
    if (n > (max - 20) / 12) n = (max - 20) / 12;
    W w = { buf, 0, max };
    pu32(&w, n);
    for (u32 i = 0; i < n; i++) { pu32(&w, r[i]->id); pf(&w, r[i]->pt[0].x); pf(&w, r[i]->pt[0].y); }
    for (int i = 0; i < 4; i++) pu32(&w, 0);
    return w.n;
}
// Unused by the callers.
API u32 QueryPlayerBodySyncBaseData(u32 sc, u32 vid, uint8_t *buf, u32 max) { return 0; }
API u32 QueryPlayerBodySyncFactorData(u32 sc, u32 vid, uint8_t *buf, u32 max) { return 0; }
API u32 QueryDebugGizmo(u32 sc, uint8_t *buf, u32 max) { return 0; }
