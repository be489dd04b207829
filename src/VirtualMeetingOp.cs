/*
 * Moves virtual meeting data between the CreateMeeting form, the server's JSON and URL-encoded
 * request bodies. VirtualMeetingOp keeps the option tables in a static Formoptions and sets a
 * static server time zone from the first non-empty recache response. LoadOptions must run before
 * Load, which fetches a Formdata or builds a default one and attaches the options. Loadform fills
 * the form, reads it back and snapshots FormData output for FormChanged. CreateMeeting and
 * ModifyMeeting post that output and copy the returned ids back, while RemoveMeeting posts only
 * the id.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Net;
using Newtonsoft.Json.Linq;
using System.Collections.Specialized;

namespace frsip_plugin_for_2016
{
    class meetinglistentry
    {
        public string id;
        public string username;
        public string title;
        public string location;
        public string company;
        public string starttime;
        public string stoptime;
        public string access_code;


        public meetinglistentry()
        {

        }
    }

    class meetinglist
    {
        public string count;
        public List<meetinglistentry> list;
        meetinglist()
        {
            count = "0";
            list = new List<meetinglistentry>();
        }
    }

    /// <summary>
    /// One attendee, copied between a grid row and JSON: cells 0 to 6 hold the id, name, email,
    /// number, organizer check box, auto-dial check box and, in grids that have it, the access
    /// code.
    /// </summary>
    class Attendee
    {
        // to server
    	[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string attendee_id;
        /// <summary>
        /// The server's id is read into Id; Save and Load then set it to null so that, with nulls
        /// ignored, attendee_id is the only id written back.
        /// </summary>
        [JsonProperty(PropertyName="id",NullValueHandling = NullValueHandling.Ignore)]
        public string Id;
        [JsonProperty(PropertyName="attendee_name")]
        public string Name;
        [JsonProperty(PropertyName="attendee_email")]
        public string Email;
        [JsonProperty(PropertyName="attendee_number")]
        public string Number;
        [JsonProperty(PropertyName="attendee_role")]
        public string Role;
        [JsonProperty(PropertyName="attendee_autodialout")]
        public string AutoDialOut;
    	/// <summary>
    	/// Save sets this to null, so an access code read from a grid row is never sent; Load only
    	/// shows it.
    	/// </summary>
    	[JsonProperty(PropertyName="attendee_access_code",NullValueHandling = NullValueHandling.Ignore)]
	    public string Accesscode;

        public Attendee()
        {
            // Empty strings rather than nulls, so these keys serialize as "" while attendee_id,
            // left null, is omitted.
            Id = Name = Email = Number = Role = AutoDialOut = Accesscode = "";
        }

        public Attendee(DataGridViewRow row)
        {
            Id = Name = Email = Number = Role = AutoDialOut = Accesscode = "";
            Save(row);
        }

        public void Save(DataGridViewRow row)
        {
            // Cells are cast, not converted: a non-string value throws InvalidCastException, and
            // an untouched cell stays null.
            attendee_id = (string)row.Cells[0].Value;
            Id = null;
            Name = (string)row.Cells[1].Value;
            Email = (string)row.Cells[2].Value;
            Number = (string)row.Cells[3].Value;
            // A check box cell never edited holds null, which counts as unchecked just as false
            // does and gives the role "attendee".
            if((row.Cells[4].Value != null)&&((bool)row.Cells[4].Value))
            {
                Role = "organizer";
            }
            else
            {
                Role = "attendee";
            }
            if((row.Cells[5].Value != null)&&((bool)row.Cells[5].Value))
            {
                AutoDialOut = "1";
            }
            else
            {
                AutoDialOut = "0";
            }
            Accesscode = null;
        }

        public void Load(DataGridViewRow row)
        {
            // Moves the server id into attendee_id and the first cell, then clears Id, so a later
            // serialization sends it once, as attendee_id.
            row.Cells[0].Value = attendee_id = Id;
            Id = null;
            row.Cells[1].Value = Name;
            row.Cells[2].Value = Email;
            row.Cells[3].Value = Number;
            // Any role other than "organizer", including an empty one, leaves the organizer box
            // unchecked.
            if(Role == "organizer")
            {
                row.Cells[4].Value = true;
            }
            else if(Role == "attendee")
            {
                row.Cells[4].Value = false;
            }
            else
            {
                row.Cells[4].Value = false;
            }
            if (AutoDialOut == "1")
            {
                row.Cells[5].Value = true;
            }
            else
            {
                row.Cells[5].Value = false;
            }
            // Only grids with a seventh column show the access code; writing cell 6 of a six-cell
            // row would throw.
            if(row.Cells.Count >= 7)
            {
                row.Cells[6].Value = Accesscode;
            }
        }
    }

    /// <summary>
    /// Meeting record in three shapes: JSON from the server, the CreateMeeting form's controls and,
    /// through FormData, a URL-encoded request body.
    /// </summary>
    class Formdata
    {
		[JsonProperty(PropertyName = "id")]
        public string Id;
        [JsonProperty(PropertyName="username")]
        public string Organizer;
        [JsonProperty(PropertyName="company")]
        public string Company;
        [JsonProperty(PropertyName="title")]
        public string Name;
        [JsonProperty(PropertyName="location")]
        public string Location;
        [JsonProperty(PropertyName="autodialout")]
        public string AutoDialOutToOrganizer;
        [JsonProperty(PropertyName="access_code")]
        public string AccessCode;    
        [JsonProperty(PropertyName="type")]
        public string CallTo;
        /// <summary>
        /// Fields without attributes use their own names as JSON keys; this one, the room ids and
        /// both times start as null.
        /// </summary>
        public string description;
        public string conference;
        public string guestallownumber;
	    public string sfbgatewayvmr;
        public string starttime;
        public string stoptime;
        [JsonProperty(PropertyName = "attendees")]
        public List<Attendee> Attendee;
        /// <summary>
        /// ConfRoom, start, end, options and FixedIndex are kept out of JSON; FormData sends start
        /// and end itself as separate date and time keys.
        /// </summary>
        [JsonIgnore]
        public string ConfRoom;
        [JsonIgnore]
        public DateTime start;
        [JsonIgnore]
        public DateTime end;
        [JsonIgnore]
        public Formoptions options;
        [JsonIgnore]
        public int FixedIndex;
        public Formdata()
        {
            // The times stay null here; Load relies on that to start a new meeting at the current
            // server time.
            Id = Organizer = Name = Location = Company = AutoDialOutToOrganizer = CallTo = ConfRoom = "";
            FixedIndex = 0;
            Attendee = new List<Attendee>();
        }

        /// <summary>
        /// Reads every control into the fields and ends in server time; ConfRoom and CallTo keep
        /// the form's labels, which FormData maps to server values.
        /// </summary>
        public void Save(CreateMeeting form)
        {
            Id = form.MeetingId.Text;
            Organizer = form.username.Text;
            Company = form.company.Text;
            Name = form.confname.Text;
            Location = form.conflocation.Text;
            description = form.Description.Text;
            // Builds "yyyy-MM-dd/HH:mm" from the date picker and the hour-minute box, for example
            // "2024-03-05/14:30"; ParseExact throws if the box does not hold HH:mm. The invariant
            // culture writes and reads the date, slash and colon as they stand, whatever the locale.
            string starttime = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd}/{1}", form.startdate.Value, form.starthourmin.Text);
            string stoptime = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd}/{1}", form.stopdate.Value, form.stophourmin.Text);
            string format = "yyyy-MM-dd/HH:mm";
            start = DateTime.ParseExact(starttime, format, CultureInfo.InvariantCulture);
            end = DateTime.ParseExact(stoptime, format, CultureInfo.InvariantCulture);
            // A parsed time has unspecified kind, which ConvertTimeToUtc treats as local, and the
            // result then moves to the server's fixed offset: with local UTC+1 and server UTC+8,
            // 14:30 becomes 13:30 UTC and then 21:30. servertimezone must be set by then.
            start = TimeZoneInfo.ConvertTimeToUtc(start);
            end = TimeZoneInfo.ConvertTimeToUtc(end);
            start = TimeZoneInfo.ConvertTimeFromUtc(start, VirtualMeetingOp.servertimezone);
            end = TimeZoneInfo.ConvertTimeFromUtc(end, VirtualMeetingOp.servertimezone);
            if (form.autodial.Checked)
            {
                AutoDialOutToOrganizer = "1";
            }
            else
            {
                AutoDialOutToOrganizer = "0";
            }
            // Holds the form's label, such as "Audio Conference"; Load writes the server's type
            // name here instead, until Save runs again.
            CallTo = form.CallTo.Text;
            ConfRoom = form.confroomlist.Text;
            // Clearing first keeps repeated saves from duplicating attendees; the grid's blank new
            // row is skipped.
            Attendee.Clear();
            foreach (DataGridViewRow row in form.dataGridView1.Rows)
            {
                if (!row.IsNewRow)
                {
                    Attendee.Add(new Attendee(row));
                }
            }
        }

        /// <summary>
        /// Fills the form from the fields; options must be attached first, since its maps are read
        /// here.
        /// </summary>
        public void Load(CreateMeeting form)
        {
            form.MeetingId.Text = Id;
            // The server username is mapped back to its display label; an unknown or empty
            // Organizer, as in default data, leaves the box empty.
            form.username.Text = options.usernamelabelmap.ContainsKey(Organizer) ? options.usernamelabelmap[Organizer] : "";
            form.confname.Text = Name;
            // Server times arrive as "yyyy-MM-dd HH:mm:ss" in server time and are turned back into
            // local time for display, the reverse of Save. Default data has no times and starts
            // at the current server time.
            starttime = starttime ?? string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss}", TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, VirtualMeetingOp.servertimezone));
            stoptime = stoptime ?? starttime;
            start = DateTime.ParseExact(starttime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            end = DateTime.ParseExact(stoptime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            // The reverse of Save: 21:30 in a UTC+8 server zone is 13:30 UTC, shown as 14:30 on a
            // UTC+1 machine.
            start = TimeZoneInfo.ConvertTimeToUtc(start, VirtualMeetingOp.servertimezone);
            end = TimeZoneInfo.ConvertTimeToUtc(end, VirtualMeetingOp.servertimezone);
            form.startdate.Value = start.ToLocalTime();
            form.stopdate.Value = end.ToLocalTime();
            form.starthourmin.Text = string.Format(CultureInfo.InvariantCulture, "{0:HH:mm}", start.ToLocalTime());
            form.stophourmin.Text = string.Format(CultureInfo.InvariantCulture, "{0:HH:mm}", end.ToLocalTime());
            form.Description.Text = description;
            form.company.Text = Company;
            form.conflocation.Text = Location;
            if (AutoDialOutToOrganizer == "1")
            {
                form.autodial.Checked = true;
            }
            else
            {
                form.autodial.Checked = false;
            }
            // The cases use server type names, and the SelectedIndex values assume the CallTo
            // list's item order. A conference, number or gateway id missing from the options
            // throws KeyNotFoundException; an unknown type changes neither the selection nor
            // ConfRoom.
            switch (CallTo)
            {
                case "Extension":
                    form.CallTo.SelectedIndex = 0;
                    ConfRoom = "";
                    break;
                case "Conference":
                    form.CallTo.SelectedIndex = 1;
                    ConfRoom = options.conferencelabelmap[conference];
                    break;
                case "Number":
                    form.CallTo.SelectedIndex = 2;
                    ConfRoom = options.guestallownumberlabelmap[guestallownumber];
                    break;
                case "SFBGatewayVMR":
                    form.CallTo.SelectedIndex = 3;
                    ConfRoom = options.sfbgatewayvmrlabelmap[sfbgatewayvmr];
                    break;
            }
            form.confroomlist.Text = ConfRoom;
            form.AccessCode.Text = AccessCode;
            
            // Each attendee row is cloned from Rows[0], so the grid must still hold a row after
            // Clear, such as its new-row placeholder, or this index throws.
            form.dataGridView1.Rows.Clear();
            foreach (Attendee attendee in Attendee)
            {
                DataGridViewRow row = (DataGridViewRow)form.dataGridView1.Rows[0].Clone();
                attendee.Load(row);
                // Rows loaded from the server are read-only and gray, so existing attendees cannot
                // be edited here.
                row.ReadOnly = true;
                row.DefaultCellStyle.BackColor = System.Drawing.Color.Gray;
                form.dataGridView1.Rows.Add(row);
            }
            // Counts the loaded rows, which come first in the grid.
            FixedIndex = Attendee.Count;
        }

        /// <summary>
        /// Builds key=value pairs joined by "&amp;" in the order added, with values URL-encoded and
        /// attendees sent as a JSON array; the output depends only on the fields, the options and
        /// action.
        /// </summary>
        public string FormData(string action)
        {
            NameValueCollection outgoingQueryString = new NameValueCollection();
            outgoingQueryString.Add("attendees", Newtonsoft.Json.JsonConvert.SerializeObject(Attendee));
            outgoingQueryString.Add("action", action);
            outgoingQueryString.Add("id", Id);
            // Form labels are turned back into server values; a label not in the options sends an
            // empty value.
            outgoingQueryString.Add("username", options.usernamemap.ContainsKey(Organizer)? options.usernamemap[Organizer]:"");
            outgoingQueryString.Add("title", Name);
            outgoingQueryString.Add("location", Location);
            outgoingQueryString.Add("company", Company);
            outgoingQueryString.Add("description", description);
            outgoingQueryString.Add("start_date", string.Format("{0:yyyy-MM-dd}", start));
            outgoingQueryString.Add("start_time", string.Format("{0:HH:mm}", start));
            outgoingQueryString.Add("stop_date", string.Format("{0:yyyy-MM-dd}", end));
            outgoingQueryString.Add("stop_time", string.Format("{0:HH:mm}", end));
            outgoingQueryString.Add("autodialout", AutoDialOutToOrganizer);
            // Maps form labels to server types plus the matching room value. A CallTo that still
            // holds a server name, as right after Load, or is empty matches no case and sends no
            // type.
            switch (CallTo)
            {
                case "My extension":
                    outgoingQueryString.Add("type", "Extension");
                    break;
                case "Audio Conference":
                    outgoingQueryString.Add("type", "Conference");
                    outgoingQueryString.Add("conference", options.conferencemap.ContainsKey(ConfRoom)? options.conferencemap[ConfRoom]:"");
                    break;
                case "Video Conference":
                    outgoingQueryString.Add("type", "Number");
                    outgoingQueryString.Add("guestallownumber", options.guestallownumbermap.ContainsKey(ConfRoom)? options.guestallownumbermap[ConfRoom]:"");
                    break;
                case "SfB Video Gateway VMR":
                    outgoingQueryString.Add("type", "SFBGatewayVMR");
                    outgoingQueryString.Add("sfbgatewayvmr", options.sfbgatewayvmrmap.ContainsKey(ConfRoom)? options.sfbgatewayvmrmap[ConfRoom]:"");
                    break;
                default:
                    break;
            }
            // Casting the collection enumerates its keys, each added once here. A null value, such
            // as a null description, joins as "description=".
            return string.Join("&", from key in outgoingQueryString.Cast<string>()
                                    select key + "=" + WebUtility.UrlEncode(outgoingQueryString[key]));
        }
    }

    /// <summary>
    /// Option lists fetched from the server as two-column string tables, plus the lookup maps ToMap
    /// builds from them.
    /// </summary>
    class Formoptions
    {
        /// <summary>
        /// Each row is [value, label]: tomap and tostringarray read column 0 as what the server
        /// stores and column 1 as what the form shows.
        /// </summary>
        public string[,] username;

        public string[,] conference;

        public string[,] guestallownumber;

	    public string[,] sfbgatewayvmr;

        /// <summary>
        /// Maps named ...map go from label to value, for FormData; maps named ...labelmap go from
        /// value to label, for Formdata.Load.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, string> usernamemap;
        [JsonIgnore]
        public Dictionary<string, string> usernamelabelmap;
        [JsonIgnore]
        public Dictionary<string, string> conferencemap;
        [JsonIgnore]
        public Dictionary<string, string> conferencelabelmap;
        [JsonIgnore]
        public Dictionary<string, string> guestallownumbermap;
        [JsonIgnore]
        public Dictionary<string, string> guestallownumberlabelmap;
        [JsonIgnore]
        public Dictionary<string, string> sfbgatewayvmrmap;
        [JsonIgnore]
        public Dictionary<string, string> sfbgatewayvmrlabelmap;

        /// <summary>
        /// Returns the label-to-value map and replaces map with value-to-label: a row ["101", "Room
        /// A"] puts "Room A" to "101" in the result and "101" to "Room A" in map. Dictionary.Add
        /// throws on a repeated or null value or label; a null table gives two empty maps.
        /// </summary>
        private Dictionary<string, string> tomap(string[,] options, ref Dictionary<string, string> map)
        {
            Dictionary<string, string> rmap = new Dictionary<string, string>();
            map = new Dictionary<string, string>();
            if (options == null)
            {
                return rmap;
            }
            for (int i = 0; i < options.GetLength(0); ++i)
            {
                rmap.Add(options[i, 1], options[i, 0]);
                map.Add(options[i, 0], options[i, 1]);
            }
            return rmap;
        }

        /// <summary>
        /// Must run after deserialization, since the maps are ignored by JSON and stay null until
        /// built here.
        /// </summary>
        public void ToMap()
        {
            usernamemap = tomap(username, ref usernamelabelmap);
            conferencemap = tomap(conference, ref conferencelabelmap);
            guestallownumbermap = tomap(guestallownumber, ref guestallownumberlabelmap);
            sfbgatewayvmrmap = tomap(sfbgatewayvmr, ref sfbgatewayvmrlabelmap);
        }

        /// <summary>
        /// Returns the labels in table order, for filling the form's lists; a null table gives an
        /// empty array.
        /// </summary>
        private string[] tostringarray(string[,] options)
        {
            if(options == null)
            {
                return new string[0];
            }
            string[] rarray = new string[options.GetLength(0)];
            for (int i = 0; i < options.GetLength(0); ++i)
            {
                rarray[i] = options[i, 1];
            }
            return rarray;
        }

        public string[] GetList(string name)
        {
            string[] rl = new string[0];
            switch (name)
            {
                case "username":
                    rl = tostringarray(username);
                    break;
                case "conference":
                    rl = tostringarray(conference);
                    break;
                case "guestallownumber":
                    rl = tostringarray(guestallownumber);
                    break;
                case "sfbgatewayvmr":
                     rl = tostringarray(sfbgatewayvmr);
                    break;
                default:
                    break;
            }
            return rl;
        }

    }

    /// <summary>
    /// fail marks any failure; errmsg carries the transport error text, and result holds "success"
    /// or the server's errors JSON.
    /// </summary>
    class MeetingResult
    {
        public string result;
        public bool fail;
        public string errmsg;
        public MeetingResult()
        {
            result = "";
            fail = false;
            errmsg = "";
        }

    }

    class VirtualMeetingOp
    {
        public static Formoptions formoptions;
        public Formdata formdata;
        public string entryID;
        public string meetingID;
        /// <summary>
        /// Snapshot of FormData("") output that FormChanged compares against.
        /// </summary>
        public string oldFormstring;
        public static TimeZoneInfo servertimezone;

        /// <summary>
        /// The server time zone is requested only while it is still unset; an empty response leaves
        /// it null, so the next instance asks again.
        /// </summary>
        public VirtualMeetingOp()
        {
            meetingID = "";
            if (servertimezone == null)
            {
                string response = frSIPManager.RestfulPost(
                    "/RESTful/index.php/v1/post/frsipswitchboard/user/recache",
                    "");
                if (response != "")
                {
                    // The offset arrives in milliseconds, for example 28800000 for UTC+8, giving
                    // "GMT+0800". TimeSpan custom formats print no sign, so the sign is prefixed
                    // by hand. The custom zone has a fixed offset and no daylight rules.
                    TimeSpan utcOffset = TimeSpan.FromMilliseconds(int.Parse(JObject.Parse(response)["serverTimeZoneOffset"].ToString()));
                    string utcOffsetString = "GMT" + ((utcOffset.TotalSeconds < 0) ? "-" : "+") + string.Format("{0:hhmm}", utcOffset);
                    servertimezone =
                        TimeZoneInfo.CreateCustomTimeZone("servertimezone", utcOffset, utcOffsetString, utcOffsetString);
                }
            }
        }

        /// <summary>
        /// Compares the current form's serialization with the snapshot taken in Load or Loadform;
        /// the action is empty in both so only form content is compared.
        /// </summary>
        public bool FormChanged()
        {
            if(formdata.FormData("") == oldFormstring)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Options are fetched again on every call unless they are already loaded and the
        /// CacheMeetingRoom option is on.
        /// </summary>
        public void LoadOptions()
        {
            if (VirtualMeetingMgr.options == null)
            {
                VirtualMeetingMgr.LoadOptions();
            }
            if (formoptions != null &&
                VirtualMeetingMgr.GetBoolOption("CacheMeetingRoom"))
            {
                return;
            }
            formoptions = JsonConvert.DeserializeObject<Formoptions>(frSIPManager.RestfulGet("/RESTful/index.php/v1/virtualmeeting/virtualmeeting/view/form", ""));
            // A null deserialization result becomes empty options, so ToMap still builds maps and
            // ContainsKey checks find nothing instead of failing on null.
            if (formoptions == null)
            {
                formoptions = new Formoptions();
            }
            formoptions.ToMap();
        }

        public string[] GetOptions(string key)
        {
            return formoptions.GetList(key);
        }

        /// <summary>
        /// Stores the meeting's JSON under entryID; the JsonIgnore fields, including start and end,
        /// are not kept.
        /// </summary>
        public void Save()
        {
            string s = JsonConvert.SerializeObject(formdata);
            Storage.Save("\\meeting", entryID, s);
        }

        /// <summary>
        /// Fetches the meeting by meetingID, or builds default data for a new meeting or an empty
        /// response.
        /// </summary>
        public void Load()
        {
            if (meetingID != "")
            {
                string s = frSIPManager.RestfulGet("/RESTful/index.php/virtualmeeting/virtualmeeting/" + meetingID, "");
                if (s == "")
                {
                    /* Failed server, create default data */
                    formdata = new Formdata();
                }
                else
                {
                    formdata = JsonConvert.DeserializeObject<Formdata>(s);
                }
            }
            else
            {
                /* New created meeting, create default data */
                formdata = new Formdata();
            }
            // Attaches the shared options so Formdata can map labels; LoadOptions must have run,
            // or this is null.
            formdata.options = formoptions;
            // This snapshot is of the data before the form round trip; Loadform replaces it.
            oldFormstring = formdata.FormData("");
        }

        public void Loadform(CreateMeeting form)
        {
            Load();
            formdata.Load(form);
            // The snapshot is taken again of the filled form as Save reads it back, with labels
            // and server times, so an unchanged form compares equal.
            formdata.Save(form);
            oldFormstring = formdata.FormData("");
        }

        /// <summary>
        /// Posts the form data as createGuestEvent. An empty response returns a failure at once; a
        /// transport error message marks failure, but the response is still parsed.
        /// </summary>
        public MeetingResult CreateMeeting()
        {
            MeetingResult mr = new MeetingResult();
            string FormData = formdata.FormData("createGuestEvent");
            string url = "/RESTful/index.php/v1/post/virtualmeeting/virtualmeeting/";
            string response = frSIPManager.RestfulPost(url,FormData);
            if(response == "" || frSIPManager.RestfulErrMsg != "")
            {
                mr.fail = true;
                mr.errmsg = frSIPManager.RestfulErrMsg;
            }
            if (response == "")
            {
                return mr;
            }
            JObject jo = JObject.Parse(response);
            
            // A JSON true reads back as "True" through ToString; a response without a success key
            // throws.
            if(jo["success"].ToString() != "True")
            {
                mr.fail = true;
                if(jo["errors"] != null)
                {
                    mr.result = jo["errors"].ToString();
                }
                return mr;
            }
            mr.result = "success";
            if (jo["meeting_id"] == null)
            {
                return mr;
            }
            // The new ids are copied back so a later ModifyMeeting puts to the created meeting.
            formdata.Id = jo["meeting_id"].ToString();
            int i = 0;
            // attendees_id is paired with Attendee by position: more ids than attendees throws
            // ArgumentOutOfRangeException, and fewer leaves the remaining attendees unchanged.
            foreach(JToken j in (JArray)jo["attendees_id"])
            {
                JValue j1 = (JValue)j;
                formdata.Attendee[i].Id = j1.ToString();
                ++i;
            }
            return mr;
        }
        
        
        /// <summary>
        /// Same flow as CreateMeeting, sending updateGuestEvent to the meeting's put path, still
        /// through RestfulPost.
        /// </summary>
        public MeetingResult ModifyMeeting()
        {
            MeetingResult mr = new MeetingResult();
            string FormData = formdata.FormData("updateGuestEvent");
            string url = "/RESTful/index.php/v1/put/virtualmeeting/virtualmeeting/" + formdata.Id;
            string response = frSIPManager.RestfulPost(url, FormData);
            if (response == "" || frSIPManager.RestfulErrMsg != "")
            {
                mr.fail = true;
                mr.errmsg = frSIPManager.RestfulErrMsg;
            }
            if (response == "")
            {
                return mr;
            }
            JObject jo = JObject.Parse(response);
            if (jo["success"].ToString() != "True")
            {
                mr.fail = true;
                if(jo["errors"] != null)
                {
                    mr.result = jo["errors"].ToString();
                }
                return mr;
            }
            mr.result = "success";
            if (jo["meeting_id"] == null)
            {
                return mr;
            }
            formdata.Id = jo["meeting_id"].ToString();
            int i = 0;
            foreach (JToken j in (JArray)jo["attendees_id"])
            {
                JValue j1 = (JValue)j;
                formdata.Attendee[i].Id = j1.ToString();
                ++i;    
            }
            return mr;
        }
        
        /// <summary>
        /// Deletes by meetingID rather than formdata.Id and sends an empty body; success returns no
        /// ids.
        /// </summary>
        public MeetingResult RemoveMeeting()
        {
            MeetingResult mr = new MeetingResult();
            string url = "/RESTful/index.php/v1/delete/virtualmeeting/virtualmeeting/" + meetingID;
            string response = frSIPManager.RestfulPost(url, "");
            if (response == "" || frSIPManager.RestfulErrMsg != "")
            {
                mr.fail = true;
                mr.errmsg = frSIPManager.RestfulErrMsg;
            }
            if (response == "")
            {
                return mr;
            }
            JObject jo = JObject.Parse(response);
            if (jo["success"].ToString() != "True")
            {
                mr.fail = true;
                if(jo["errors"]!=null)
                {
                    mr.result = jo["errors"].ToString();
                }
                return mr;
            }
            mr.result = "success";
            return mr;
        }
    }
}
