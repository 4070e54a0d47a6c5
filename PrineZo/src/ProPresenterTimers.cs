/*
 * Keeps two named ProPresenter timers in step with a worship plan. Build reduces the plan items
 * and the current time to a ServiceTimerCommand: a countdown to the next item's start and an
 * elapsed count since the current item began. Calls then combines that command with the server's
 * timer list, as read by Parse, and produces an ordered list of HTTP calls that create,
 * reconfigure or stop those two timers. ProPresenterTimerApi builds the paths and JSON bodies.
 * ServiceTimerPlan keeps no state, so the timer list passed to Calls alone decides between POST
 * and PUT.
 */
using System.Text;
using System.Text.Json;

namespace PrineZo;

/// <summary>Integration timers on ProPresenter through the v1/timers endpoints.</summary>
public static class ProPresenterTimerApi
{
    public const string TimersPath = "/v1/timers";
    public const string CountdownName = "LorleVel Countdown";
    public const string ElapsedName = "LorleVel Elapsed";

    /// <summary>
    /// The id is URI-escaped, so "a b" becomes "/v1/timer/a%20b"; a null id gives "/v1/timer/".
    /// </summary>
    public static string ConfigurePath(string id)=> "/v1/timer/" + Uri.EscapeDataString(id ?? string.Empty);
    public static string OperationPath(string id,string operation)=> ConfigurePath(id)+"/"+Uri.EscapeDataString(operation ?? string.Empty);

    /// <summary>
    /// The duration is clamped to 1..86399 seconds, and overrun is set to false.
    /// </summary>
    public static string CountdownConfiguration(ProPresenterTimerRef timer,int durationSeconds)=> JsonSerializer.Serialize(new Dictionary<string,object>
    {
        ["id"] = IdObject(timer.Uuid,timer.Name,timer.Index),
        ["allows_overrun"] = false,
        ["countdown"] = new Dictionary<string,object>{ ["duration"] = Clamp(durationSeconds,1) }
    });

    /// <summary>
    /// The start time is clamped to 0..86399 seconds, and overrun is set to true.
    /// </summary>
    public static string ElapsedConfiguration(ProPresenterTimerRef timer,int startSeconds)=> JsonSerializer.Serialize(new Dictionary<string,object>
    {
        ["id"] = IdObject(timer.Uuid,timer.Name,timer.Index),
        ["allows_overrun"] = true,
        ["elapsed"] = new Dictionary<string,object>{ ["start_time"] = Clamp(startSeconds,0) }
    });

    /// <summary>
    /// Create bodies carry the name at the top level and again inside id, with an empty uuid and
    /// index 0.
    /// </summary>
    public static string CreateCountdown(string name,int durationSeconds)=> JsonSerializer.Serialize(new Dictionary<string,object>
    {
        ["name"] = name ?? string.Empty,
        ["id"] = IdObject(string.Empty,name,0),
        ["allows_overrun"] = false,
        ["countdown"] = new Dictionary<string,object>{ ["duration"] = Clamp(durationSeconds,1) }
    });

    public static string CreateElapsed(string name,int startSeconds)=> JsonSerializer.Serialize(new Dictionary<string,object>
    {
        ["name"] = name ?? string.Empty,
        ["id"] = IdObject(string.Empty,name,0),
        ["allows_overrun"] = true,
        ["elapsed"] = new Dictionary<string,object>{ ["start_time"] = Clamp(startSeconds,0) }
    });

    /// <summary>
    /// Accepts either an array of timers or a single timer object. Blank input, malformed JSON, or
    /// any other root kind yields an empty list rather than an exception.
    /// </summary>
    public static IReadOnlyList<ProPresenterTimerRef> Parse(string json)
    {
        List<ProPresenterTimerRef> result=new();
        if(string.IsNullOrWhiteSpace(json))return result;
        try
        {
            using JsonDocument document=JsonDocument.Parse(json);
            if(document.RootElement.ValueKind==JsonValueKind.Array)foreach(JsonElement item in document.RootElement.EnumerateArray())Add(result,item);
            else if(document.RootElement.ValueKind==JsonValueKind.Object)Add(result,document.RootElement);
        }
        catch(JsonException) {}
        return result;
    }

    /// <summary>
    /// The stored name is trimmed but the wanted name is not, and the comparison ignores case. The
    /// first match wins, and a null list returns null.
    /// </summary>
    public static ProPresenterTimerRef Find(IReadOnlyList<ProPresenterTimerRef> timers,string name)
    {
        if(timers==null)return null;
        foreach(ProPresenterTimerRef item in timers)if(string.Equals((item.Name ?? string.Empty).Trim(),name,StringComparison.OrdinalIgnoreCase))return item;
        return null;
    }

    /// <summary>
    /// Takes uuid, name and index from the nested "id" object, then falls back to the top-level
    /// "name". Entries with neither a uuid nor a name are skipped, and index stays 0 when it is
    /// missing or not an Int32.
    /// </summary>
    private static void Add(List<ProPresenterTimerRef> list,JsonElement item)
    {
        string uuid=string.Empty,name=string.Empty; int index=0;
        if(item.TryGetProperty("id",out JsonElement id)&&id.ValueKind==JsonValueKind.Object)
        {
            uuid=Text(id,"uuid"); name=Text(id,"name");
            if(id.TryGetProperty("index",out JsonElement n)&&n.TryGetInt32(out int parsed))index=parsed;
        }
        if(name.Length==0)name=Text(item,"name");
        if(uuid.Length==0&&name.Length==0)return;
        list.Add(new ProPresenterTimerRef{Uuid=uuid,Name=name,Index=index});
    }

    /// <summary>
    /// Only string values count; they are trimmed, and numbers, nulls or missing properties give an
    /// empty string.
    /// </summary>
    private static string Text(JsonElement item,string property)=> item.TryGetProperty(property,out JsonElement value)&&value.ValueKind==JsonValueKind.String?(value.GetString()??string.Empty).Trim():string.Empty;
    private static Dictionary<string,object> IdObject(string uuid,string name,int index)=> new()
    {
        ["uuid"] = uuid ?? string.Empty,
        ["name"] = name ?? string.Empty,
        ["index"] = index
    };
    /// <summary>
    /// The upper bound is one second short of a day. For example, Clamp(90000,1) is 86399,
    /// Clamp(0,1) is 1, and Clamp(-5,0) is 0.
    /// </summary>
    private static int Clamp(int seconds,int floor)=> Math.Max(floor,Math.Min(86399,seconds));
}

/// <summary>Pure wall-clock timer plan for one service gap.</summary>
public static class ServiceTimerPlan
{
    /// <summary>
    /// Returns Signature "off" when disabled or when ProPresenter is not selected, "none" when no
    /// items are timed, and otherwise the keys of the current and next items.
    /// </summary>
    public static ServiceTimerCommand Build(IReadOnlyList<WorshipPlanItem> items,DateTime now,bool enabled,bool proPresenter)
    {
        if(!enabled||!proPresenter)return new ServiceTimerCommand{Engage=false,Signature="off"};
        IReadOnlyList<WorshipPlanItem> timed=ScriptureVerseFeed.Timed(items);
        if(timed.Count==0)return new ServiceTimerCommand{Engage=false,Signature="none"};

        // A negative index means there is no current item, so only the countdown can engage.
        int current=ScriptureVerseFeed.SegmentIndex(timed,now);
        WorshipPlanItem currentItem=current>=0?timed[current]:null;
        WorshipPlanItem next=Next(timed,now,current);
        bool countdown=next!=null;
        bool elapsed=currentItem!=null;
        int count=0,elapsedSeconds=0;
        if(next!=null)count=SecondsUntil(now,ScriptureVerseFeed.At(now,next.StartTime));
        if(currentItem!=null)elapsedSeconds=SecondsSince(now,ScriptureVerseFeed.At(now,currentItem.StartTime));
        // Example: current ItemId 12 and a next item with ItemId 0 and SortOrder 3 give "12|s3".
        // When neither exists, Engage is false and the Signature is "none|none".
        return new ServiceTimerCommand
        {
            Engage=countdown||elapsed,
            Signature=Key(currentItem)+"|"+Key(next),
            Countdown=countdown,
            CountdownSeconds=count,
            Elapsed=elapsed,
            ElapsedSeconds=elapsedSeconds
        };
    }

    /// <summary>
    /// A null command becomes a default command whose Engage is false, so both timers get stop
    /// calls. When engaged, countdown calls come before elapsed calls.
    /// </summary>
    public static IReadOnlyList<ProPresenterTimerCall> Calls(ServiceTimerCommand command,IReadOnlyList<ProPresenterTimerRef> timers)
    {
        List<ProPresenterTimerCall> calls=new();
        ServiceTimerCommand plan=command??new ServiceTimerCommand();
        if(!plan.Engage)
        {
            AddStop(calls,timers,ProPresenterTimerApi.CountdownName);
            AddStop(calls,timers,ProPresenterTimerApi.ElapsedName);
            return calls;
        }
        AddCountdown(calls,plan,timers);
        AddElapsed(calls,plan,timers);
        return calls;
    }

    private static void AddCountdown(List<ProPresenterTimerCall> list,ServiceTimerCommand plan,IReadOnlyList<ProPresenterTimerRef> timers)
    {
        ProPresenterTimerRef timer=ProPresenterTimerApi.Find(timers,ProPresenterTimerApi.CountdownName);
        // When no countdown is wanted, an existing timer is stopped; if the timer is missing,
        // nothing is added.
        if(!plan.Countdown){AddStop(list,timer);return;}
        // A missing timer is created with POST and carries no OperateId, because no identifier
        // exists yet. An existing timer is reconfigured with PUT at its own path. Both calls set
        // ResetBeforeStart and StartAfter.
        if(timer==null){list.Add(new ProPresenterTimerCall{Method="POST",Path=ProPresenterTimerApi.TimersPath,Body=ProPresenterTimerApi.CreateCountdown(ProPresenterTimerApi.CountdownName,plan.CountdownSeconds),ResetBeforeStart=true,StartAfter=true});return;}
        list.Add(new ProPresenterTimerCall{Method="PUT",Path=ProPresenterTimerApi.ConfigurePath(timer.Identifier),Body=ProPresenterTimerApi.CountdownConfiguration(timer,plan.CountdownSeconds),OperateId=timer.Identifier,ResetBeforeStart=true,StartAfter=true});
    }

    private static void AddElapsed(List<ProPresenterTimerCall> list,ServiceTimerCommand plan,IReadOnlyList<ProPresenterTimerRef> timers)
    {
        ProPresenterTimerRef timer=ProPresenterTimerApi.Find(timers,ProPresenterTimerApi.ElapsedName);
        if(!plan.Elapsed){AddStop(list,timer);return;}
        // Unlike the countdown, the elapsed calls set StartAfter but leave ResetBeforeStart unset.
        if(timer==null){list.Add(new ProPresenterTimerCall{Method="POST",Path=ProPresenterTimerApi.TimersPath,Body=ProPresenterTimerApi.CreateElapsed(ProPresenterTimerApi.ElapsedName,plan.ElapsedSeconds),StartAfter=true});return;}
        list.Add(new ProPresenterTimerCall{Method="PUT",Path=ProPresenterTimerApi.ConfigurePath(timer.Identifier),Body=ProPresenterTimerApi.ElapsedConfiguration(timer,plan.ElapsedSeconds),OperateId=timer.Identifier,StartAfter=true});
    }

    private static void AddStop(List<ProPresenterTimerCall> list,IReadOnlyList<ProPresenterTimerRef> timers,string name)=> AddStop(list,ProPresenterTimerApi.Find(timers,name));
    /// <summary>
    /// Timers with an empty Identifier are skipped. A stop is sent as a GET to /v1/timer/{id}/stop.
    /// </summary>
    private static void AddStop(List<ProPresenterTimerCall> list,ProPresenterTimerRef timer)
    {
        if(timer==null||timer.Identifier.Length==0)return;
        list.Add(new ProPresenterTimerCall{Method="GET",Path=ProPresenterTimerApi.OperationPath(timer.Identifier,"stop"),OperateId=timer.Identifier});
    }

    /// <summary>
    /// Scans from the item after the current one, or from the first item when there is none. It
    /// returns the first item whose start, resolved against now by At, lies strictly after now, so
    /// an item starting exactly now is never next.
    /// </summary>
    private static WorshipPlanItem Next(IReadOnlyList<WorshipPlanItem> timed,DateTime now,int currentIndex)
    {
        int first=currentIndex>=0?currentIndex+1:0;
        for(int i=first;i<timed.Count;i++)if(ScriptureVerseFeed.At(now,timed[i].StartTime)>now)return timed[i];
        return null;
    }
    /// <summary>
    /// Rounds up and clamps to 1..86399: 12.2 seconds gives 13, and a moment already past gives 1.
    /// </summary>
    private static int SecondsUntil(DateTime now,DateTime moment)
    {
        double seconds=(moment-now).TotalSeconds;
        return seconds<1?1:(seconds>86399?86399:(int)Math.Ceiling(seconds));
    }
    /// <summary>
    /// Rounds down and clamps to 0..86399: 12.8 seconds gives 12, and a future moment gives 0.
    /// </summary>
    private static int SecondsSince(DateTime now,DateTime moment)
    {
        double seconds=(now-moment).TotalSeconds;
        return seconds<0?0:(seconds>86399?86399:(int)Math.Floor(seconds));
    }
    /// <summary>
    /// Uses ItemId when it is positive, otherwise "s" plus SortOrder; a null item gives "none".
    /// </summary>
    private static string Key(WorshipPlanItem item)=> item==null?"none":(item.ItemId>0?item.ItemId.ToString(System.Globalization.CultureInfo.InvariantCulture):"s"+item.SortOrder.ToString(System.Globalization.CultureInfo.InvariantCulture));
}
