/*
 * Character master model, cached per character id, holding the character's comment row and
 * specialty skill. CreateText builds the profile strings, mostly by looking up an id from Data in
 * its own charactor.* table or by filling a data_charactor template, and the base Text property
 * caches the result. Rival, friend and best-friend links are ids in Data resolved through the same
 * cache. RelationALL and RelationKindALL list these links together in a fixed order, and path
 * helpers build image, icon and voice paths from the character id.
 */
using System.Collections;
using System.Collections.Generic;

public class MCharactor : MADataModel<MCharactor>
{
    /// <summary>
    /// Shared by Get and the relation properties, so a character linked from several others is
    /// built only once. Only CacheClear empties it.
    /// </summary>
    static System.Collections.Generic.Dictionary<int, MCharactor> _cache = new System.Collections.Generic.Dictionary<int, MCharactor>();

    private MCharactor (int charactor_id) : base (charactor_id, "charactor.charactor")
    {
        this.Comments = MasterData.Get("charactor.charactor_comment", charactor_id);
        this.SpecialtySkill = new MSpecialtySkill (this.Data ["specialty_id"].ToInt ());
    }

    public override string Name { get { return Data["name"].ToString(); } }

    /// <summary>
    /// Creates and caches the character on the first request for an id. MCard's constructor and the
    /// relation properties also go through here.
    /// </summary>
    public static MCharactor Get (int pk)
    {
        if (!_cache.ContainsKey (pk)) {
            _cache.Add (pk, new MCharactor (pk));
        }
        return _cache [pk];
    }

    public static void CacheClear () {
        _cache.Clear ();
    }

    public JSON.JsonParse Comments { get; private set; }

    public MSpecialtySkill SpecialtySkill { get; private set; }
    public class MSpecialtySkill
    {
        public MSpecialtySkill(int skill_id)
        {
            var s_skill = MasterData.Get("cardskill.specialtyskill", skill_id);
            // On a missing specialtyskill row, Name and SpecialtySkillText both get the localized
            // NONE text and IsHaveSkill is false.
            if (s_skill != null) {
                Name = s_skill["name"].ToString();
                SpecialtySkillText = s_skill["text"].ToString();
                IsHaveSkill = true;
            } else {
                string loadtext = new GetText("parts_carddetail")["NONE"].ToString();
                Name = SpecialtySkillText = loadtext;
                IsHaveSkill = false;
            }
        }

        public string Name { get; private set; }

        public string SpecialtySkillText { get; private set; }

        public bool IsHaveSkill { get; private set; }
    }

    /// <summary>
    /// Builds every profile entry in one pass. It runs once per instance because the base Text
    /// getter caches the dictionary.
    /// </summary>
    protected override System.Collections.Generic.Dictionary<string, string> CreateText()
    {
        GetText textData = new GetText("data_charactor");
        // Reads the whole club_detail table so the two club entries can test for their key with
        // Contains and fall back to an empty string. The other lookups index the fetched row
        // directly.
        JSON.JsonParse clubDetailData = MasterData.GetAll("charactor.club_detail");

        // Measurements get fixed unit suffixes. For example, bust 80, waste 58, hip 82, height 155
        // and weight 45 give THREE_SIZE "B/80 W/58 H/82" and SIZE "B/80 W/58 H/82 155cm 45kg".
        // CLASS_NAME receives both element_id and class_id.
        Dictionary<string, string> dict = new Dictionary<string,string>()
        {
            {"ELEMENT_NAME"                , MasterData.Get("charactor.element", Data["element_id"].ToInt())["name"].ToString()},
            {"GROUP_NAME"                  , MasterData.Get("charactor.group", Data["group_id"].ToInt())["name"].ToString()},
            {"CLASS_NAME"                  , textData["CLASS_NAME"].Trans(new Hashtable() {{"element_id", Data["element_id"].ToInt()}, {"class_id", Data["class_id"].ToInt()}})},
            {"BIRTHDAY"                    , textData["BIRTHDAY"].Trans(new Hashtable() {{"month", Data["birth_month"].ToInt()}, {"date", Data["birth_day"].ToInt()}})},
            {"BLOOD_TYPE"                  , textData["BLOOD_TYPE"].Trans(new Hashtable() {{"type", Data["blood_type"].ToString()}})},
            {"CONSTELLATION"               , MasterData.Get("charactor.constellation", Data["constellation_id"].ToInt())["name"].ToString()},
            {"HEIGHT"                      , Data ["height"].ToString () + "cm"},
            {"WEIGHT"                      , Data ["weight"].ToString () + "kg"},
            {"BUST"                        , Data ["bust"].ToString () + "cm"},
            {"WASTE"                       , Data ["waste"].ToString () + "cm"},
            {"HIP"                         , Data ["hip"].ToString () + "cm"},
            {"THREE_SIZE"                  , "B/" + Data ["bust"].ToString () + " W/" + Data ["waste"].ToString () + " H/" + Data ["hip"].ToString ()},
            {"SIZE"                        , "B/" + Data ["bust"].ToString () + " W/" + Data ["waste"].ToString () + " H/" + Data ["hip"].ToString () + " " + Data ["height"].ToString () + "cm " + Data ["weight"].ToString () + "kg"},
            {"BIRTHPLACE_CATEGORY"         , MasterData.Get("charactor.birthplace_category", Data["birthplace_category"].ToInt())["name"].ToString()},
            {"BIRTHPLACE_DETAIL"           , MasterData.Get("charactor.birthplace_detail", Data["birthplace_detail1"].ToInt())["name"].ToString()},
            {"CLUB_CATEGORY"               , MasterData.Get("charactor.club_category", Data["club_category"].ToInt())["name"].ToString()},
            {"CLUB_DETAIL1"                , clubDetailData.Contains(Data["club_detail1"].ToString()) ? clubDetailData[Data["club_detail1"].ToString()]["name"].ToString() : string.Empty},
            {"CLUB_DETAIL2"                , clubDetailData.Contains(Data["club_detail2"].ToString()) ? clubDetailData[Data["club_detail2"].ToString()]["name"].ToString() : string.Empty},
            {"VISUAL_CATEGORY_1"           , MasterData.Get("charactor.visual", Data["visual_category1"].ToInt())["name"].ToString()},
            {"VISUAL_CATEGORY_2"           , MasterData.Get("charactor.visual", Data["visual_category2"].ToInt())["name"].ToString()},
            {"VISUAL_CATEGORY_3"           , MasterData.Get("charactor.visual", Data["visual_category3"].ToInt())["name"].ToString()},
            {"PERSONALITY_CATEGORY_1"      , MasterData.Get("charactor.personality", Data["personality_category1"].ToInt())["name"].ToString()},
            {"PERSONALITY_CATEGORY_2"      , MasterData.Get("charactor.personality", Data["personality_category2"].ToInt())["name"].ToString()},
            {"PERSONALITY_CATEGORY_3"      , MasterData.Get("charactor.personality", Data["personality_category3"].ToInt())["name"].ToString()},
            {"STUDENT_NUMBER"              , textData["STUDENT_NUMBER"].Trans(new Hashtable() {{"number", Data["student_number"].ToString()}})},
            {"GOOD_SUBJECT"                , MasterData.Get("charactor.subject", Data["good_subject_id"].ToInt())["name"].ToString()},
            {"BAD_SUBJECT"                , MasterData.Get("charactor.subject", Data["bad_subject_id"].ToInt())["name"].ToString()},
        };
        return dict;
    }

    /// <summary>
    /// Character id followed by the pose id padded to four digits. For example, character 12 with
    /// pose 31 gives file name 120031; MCard passes its derived pose id here.
    /// </summary>
    public string GetImagePath (ImageSize size, int pose_id) {
        return string.Format ("Images/CardNF/{0}/{1}{2:D4}", sizeStringList [(int)size], pk, pose_id);
    }

    /// <summary>
    /// Defaults to pose 11, the same value MCard.GetImagePathNF produces for pose_id 1 at rank 1 or
    /// 2.
    /// </summary>
    public string GetImagePath (ImageSize size) {
        return GetImagePath (size, 11);
    }

    /// <summary>
    /// voice_type indexes CommonConst.VOICE_FILE_NAMES directly, so it must lie within that array.
    /// The enum overload casts to int and calls this method.
    /// </summary>
    public string GetVoicePath (int voice_type) {
        return string.Format ("Sound/Voice/{0}/{1}", pk, CommonConst.VOICE_FILE_NAMES[voice_type]);
    }

    public string GetVoicePath (CommonConst.VOICE_TYPE voice_type) {
        return GetVoicePath ((int)voice_type);
    }

    /// <summary>
    /// Icon number is padded to two digits after a hyphen, so character 12 with id 1 gives 12-01.
    /// The one-argument overload uses 1.
    /// </summary>
    public string GetThumbnailPath (ImageSize size, int id) {
        return string.Format ("Images/CharactorIcon/{0}/{1}-{2:D2}", sizeStringList [(int)size], pk, id);
    }

    public string GetThumbnailPath (ImageSize size) {
        return GetThumbnailPath (size, 1);
    }

    public string GetChibiCharaImagePath() {
        return string.Format ("Images/ChibiChara/{0}", pk);
    }
    public string GetChibiCharaLWFImagePath () {
        return string.Format ("LWF/chibiChara/tex/{0}_tex", pk);
    }

    /// <summary>
    /// A relation id of 0 means no link and yields null. Any other id resolves through Get, which
    /// builds and caches that character on first use.
    /// </summary>
    public MCharactor Rival1 { get { return Data ["rival_friend_1_id"].ToInt () != 0 ? Get (Data ["rival_friend_1_id"].ToInt ()) : null; } }
    public MCharactor Rival2 { get { return Data ["rival_friend_2_id"].ToInt () != 0 ? Get (Data ["rival_friend_2_id"].ToInt ()) : null; } }
    public MCharactor Rival3 { get { return Data ["rival_friend_3_id"].ToInt () != 0 ? Get (Data ["rival_friend_3_id"].ToInt ()) : null; } }

    public MCharactor Friend1 { get { return Data ["friend_1_id"].ToInt () != 0 ? Get (Data ["friend_1_id"].ToInt ()) : null; } }
    public MCharactor Friend2 { get { return Data ["friend_2_id"].ToInt () != 0 ? Get (Data ["friend_2_id"].ToInt ()) : null; } }
    public MCharactor Friend3 { get { return Data ["friend_3_id"].ToInt () != 0 ? Get (Data ["friend_3_id"].ToInt ()) : null; } }

    public MCharactor BestFriend1 { get { return Data ["best_friend_1_id"].ToInt () != 0 ? Get (Data ["best_friend_1_id"].ToInt ()) : null; } }
    public MCharactor BestFriend2 { get { return Data ["best_friend_2_id"].ToInt () != 0 ? Get (Data ["best_friend_2_id"].ToInt ()) : null; } }
    public MCharactor BestFriend3 { get { return Data ["best_friend_3_id"].ToInt () != 0 ? Get (Data ["best_friend_3_id"].ToInt ()) : null; } }

    /// <summary>
    /// Parallel lists filled together by createRelationDict. Index i of the kind list tells which
    /// slot the character at index i of this list came from.
    /// </summary>
    private IList<MCharactor> m_relationList;
    public IList<MCharactor> RelationALL {
        get {
            createRelationDict ();
            return m_relationList;
        }
    }
    private IList<int> m_relationKindList;
    public IList<int> RelationKindALL {
        get {
            createRelationDict ();
            return m_relationKindList;
        }
    }
    /// <summary>
    /// Runs once per instance and returns early afterwards. Null links are skipped, so the two
    /// lists vary in length but always stay equal to each other. Kind codes are fixed by slot: best
    /// friends 0 to 2, friends 3 to 5, rivals 6 to 8. With only Friend2 and Rival1 set, the lists
    /// are [Friend2, Rival1] and [4, 6].
    /// </summary>
    private void createRelationDict () {
        if (m_relationList != null && m_relationKindList != null) {
            return;
        }
        m_relationList = new List<MCharactor> ();
        m_relationKindList = new List<int> ();
        // Each property is read twice, but after the first read both reads return the cached
        // character.
        if (BestFriend1 != null) {
            m_relationList.Add (BestFriend1);
            m_relationKindList.Add (0);
        }
        if (BestFriend2 != null) {
            m_relationList.Add (BestFriend2);
            m_relationKindList.Add (1);
        }
        if (BestFriend3 != null) {
            m_relationList.Add (BestFriend3);
            m_relationKindList.Add (2);
        }
        if (Friend1 != null) {
            m_relationList.Add (Friend1);
            m_relationKindList.Add (3);
        }
        if (Friend2 != null) {
            m_relationList.Add (Friend2);
            m_relationKindList.Add (4);
        }
        if (Friend3 != null) {
            m_relationList.Add (Friend3);
            m_relationKindList.Add (5);
        }

        if (Rival1 != null) {
            m_relationList.Add (Rival1);
            m_relationKindList.Add (6);
        }
        if (Rival2 != null) {
            m_relationList.Add (Rival2);
            m_relationKindList.Add (7);
        }
        if (Rival3 != null) {
            m_relationList.Add (Rival3);
            m_relationKindList.Add (8);
        }
    }
}
