/*
 * Card master model, cached per card id. On construction it gathers the card's rarity, card skill,
 * back and front skills and character, each from a separate master table. The skill wrappers fall
 * back to a localized NONE text when their table has no row, so callers check IsHaveSkill rather
 * than null. Card art paths are keyed by card id and rank, while NF art is handed to the character
 * using a pose id derived from pose_id and rank.
 */
using System.Collections;
using System.Collections.Generic;

public class MCard : MAEntityModel<MCard>, ICardModel, IGiftEntityModel {

    /// <summary>
    /// Process-wide cache keyed by card id. Data read at construction is reused until CacheClear is
    /// called.
    /// </summary>
    static System.Collections.Generic.Dictionary<int, MCard> _cache = new System.Collections.Generic.Dictionary<int, MCard>();

    /// <summary>
    /// Private, so instances come from Get. Construction also obtains the character through
    /// MCharactor.Get, which uses that class's own cache.
    /// </summary>
    private MCard(int card_id) : base(card_id, "card.card")
    {
        Rarity = new MCardRarity(Data["rarity_id"].ToInt());
        Skill = new MCardSkill (card_id);
        BackSkill = new MCardBackSkill (Data["bskill_id"].ToInt());
        FrontSkill = new MCardFrontSkill (Data["fskill_id"].ToInt());
        Charactor = MCharactor.Get (Data ["charactor_id"].ToInt ());
        quantityTextLabel = "Card";
    }

    /// <summary>
    /// Builds the card on the first request for an id and returns the cached instance on later
    /// calls.
    /// </summary>
    public static MCard Get (int pk) {
        if (!_cache.ContainsKey (pk)) {
            _cache.Add (pk, new MCard (pk));
        }
        return _cache [pk];
    }

    /// <summary>
    /// Drops every cached card. MCharactor keeps a separate cache with its own CacheClear, which
    /// this leaves untouched.
    /// </summary>
    public static void CacheClear () {
        _cache.Clear ();
    }

    /// <summary>
    /// Explicit implementation, so only callers holding an IGiftEntityModel get this text; others
    /// see the base Description field. The card's p_vit, p_int and p_chr values fill the
    /// CARD_DESCRIPTION template.
    /// </summary>
    string IGiftEntityModel.Description {
        get {
            Hashtable param = new Hashtable () {
                { "vit", Data ["p_vit"].ToString () },
                { "int", Data ["p_int"].ToString () },
                { "chr", Data ["p_chr"].ToString () }
            };
            string description = new GetText ("parts_carddetail") ["CARD_DESCRIPTION"].Trans (param);
            return description;
        }
    }

    public override int EntityType {
        get{ return (int)ENTITY_TYPE.ENTITY_TYPE_CARD;}
    }

    /// <summary>
    /// Appends the rarity short name, so base name X with short name SR gives "X [SR]". The NAME
    /// entry from CreateText and the quantity-with-name texts pick up this form.
    /// </summary>
    public override string Name {
        get {
            return string.Format("{0} [{1}]", base.Name, this.Rarity.ShortName);
        }
    }

    public MCardRarity Rarity { get; private set; }

    public MCardSkill Skill { get; private set; }
    /// <summary>
    /// Card skill keyed by the card id itself rather than by a skill id field.
    /// </summary>
    public class MCardSkill
    {
        public MCardSkill (int card_id)
        {
            JSON.JsonParse cskill = MasterData.Get ("cardskill.cardskill", card_id);
            // A missing cardskill row yields a placeholder: Name and NSkillText both hold the
            // localized NONE text and IsHaveSkill is false.
            if (cskill != null) {
                Name = cskill ["name"].ToString ();
                NSkillText = cskill ["n_text"].ToString ();
                IsHaveSkill = true;
            } else {
                string loadtext = new GetText("parts_carddetail")["NONE"].ToString();
                Name = NSkillText = loadtext;
                IsHaveSkill = false;
            }
        }

        public string Name { get; private set; }

        public string Description {
            get {
                return NSkillText;
            }
        }

        public string NSkillText { get; private set; }

        public bool IsHaveSkill { get; private set; }

        public string GetParamTypeThumbnailPath(ImageSize size)
        {
            return "Images/ParamType/" + CommonConst.sizeStringList[(int)size] + "/0";
        }
    }

    public MCardBackSkill BackSkill { get; private set; }
    /// <summary>
    /// Back skill read from cardskill.backskill by bskill_id. On a missing row it sets ParamType
    /// and Command to 0, EffectText to empty and Data to null, which makes InfoText empty.
    /// </summary>
    public class MCardBackSkill
    {
        public MCardBackSkill(int skill_id)
        {
            var b_cardskilll = MasterData.Get("cardskill.backskill", skill_id);
            if (b_cardskilll != null) {
                Name = b_cardskilll["name"].ToString();
                NSkillText = b_cardskilll["text"].ToString();
                ParamType = b_cardskilll["attribute_type"].ToInt();
                IsHaveSkill = true;
                Command = b_cardskilll ["command"].ToInt ();
                EffectText = b_cardskilll ["effect_text"].ToString ();
                Data = b_cardskilll;
            } else {
                string loadtext = new GetText("parts_carddetail")["NONE"].ToString();
                Name = NSkillText = loadtext;
                IsHaveSkill = false;
                ParamType = 0;
                Command = 0;
                EffectText = string.Empty;
                Data = null;
            }
        }

        public string Name { get; private set; }

        public string Description {
            get {
                return NSkillText;
            }
        }

        public string NSkillText { get; private set; }

        public int ParamType { get; private set; }
        public bool IsHaveSkill { get; private set; }

        public int Command { get; private set; }

        public string EffectText { get; private set; }

        public JSON.JsonParse Data { get; private set; }

        /// <summary>
        /// Builds the INFO_TEXT line from consume_point and a count string. For example,
        /// limit_count 3 gives count "3" followed by the COUNT_TEXT suffix, while 0 or less uses
        /// the NONE text.
        /// </summary>
        public string InfoText {
            get {
                if (Data == null) {
                    return string.Empty;
                }
                string count = string.Empty;
                if (Data ["limit_count"].ToInt () > 0) {
                    count = Data ["limit_count"].ToString () + new GetText ("parts_carddetail") ["COUNT_TEXT"].ToString ();
                } else {
                    count = new GetText ("parts_carddetail") ["NONE"].ToString ();
                }
                Hashtable param = new Hashtable () {
                    { "ap", Data ["consume_point"].ToString () },
                    { "count", count }
                };
                string text = new GetText("parts_carddetail")["INFO_TEXT"].Trans(param);
                return text;
            }
        }

        /// <summary>
        /// ParamType 0, set when no row exists, gives the same path as the card skill's fixed icon
        /// ending in /0.
        /// </summary>
        public string GetParamTypeThumbnailPath (ImageSize size)
        {
            return "Images/ParamType/" + CommonConst.sizeStringList [(int)size] + "/" + ParamType;
        }
    }

    public MCardFrontSkill FrontSkill { get; private set; }
    /// <summary>
    /// Front skill, built like the back skill but from cardskill.forwardskill by fskill_id. It
    /// follows the same fallback and InfoText rules.
    /// </summary>
    public class MCardFrontSkill
    {
        public MCardFrontSkill(int skill_id)
        {
            var f_cardskilll = MasterData.Get("cardskill.forwardskill", skill_id);
            if (f_cardskilll != null) {
                Name = f_cardskilll["name"].ToString();
                NSkillText = f_cardskilll["text"].ToString();
                ParamType = f_cardskilll["attribute_type"].ToInt();
                IsHaveSkill = true;
                Command = f_cardskilll ["command"].ToInt ();
                EffectText = f_cardskilll ["effect_text"].ToString ();
                Data = f_cardskilll;
            } else {
                string loadtext = new GetText("parts_carddetail")["NONE"].ToString();
                Name = NSkillText = loadtext;
                ParamType = 0;
                IsHaveSkill = false;
                Command = 0;
                EffectText = string.Empty;
                Data = null;
            }
        }

        public string Name { get; private set; }

        public string Description {
            get {
                return NSkillText;
            }
        }

        public string NSkillText { get; private set; }

        public int ParamType { get; private set; }
        public bool IsHaveSkill { get; private set; }

        public int Command { get; private set; }

        public string EffectText { get; private set; }

        public JSON.JsonParse Data { get; private set; }

        public string InfoText {
            get {
                if (Data == null) {
                    return string.Empty;
                }
                string count = string.Empty;
                if (Data ["limit_count"].ToInt () > 0) {
                    count = Data ["limit_count"].ToString () + new GetText ("parts_carddetail") ["COUNT_TEXT"].ToString ();
                } else {
                    count = new GetText ("parts_carddetail") ["NONE"].ToString ();
                }
                Hashtable param = new Hashtable () {
                    { "ap", Data ["consume_point"].ToString () },
                    { "count", count }
                };
                string text = new GetText("parts_carddetail")["INFO_TEXT"].Trans(param);
                return text;
            }
        }

        public string GetParamTypeThumbnailPath (ImageSize size)
        {
            return "Images/ParamType/" + CommonConst.sizeStringList [(int)size] + "/" + ParamType;
        }
    }

    public MCharactor Charactor { get; private set; }

    /// <summary>
    /// Fills NAME with the rarity-suffixed Name, and SERIES_NAME and SERIES_DETAIL from card.series
    /// by series_code. Both series entries stay empty when no series row exists.
    /// </summary>
    protected override System.Collections.Generic.Dictionary<string, string> CreateText()
    {
        JSON.JsonParse charaSeriesData = MasterData.Get("card.series", Data["series_code"].ToInt());
        Dictionary<string, string> dict = new Dictionary<string,string>()
        {
            { "NAME", this.Name},
            { "SERIES_NAME", string.Empty},
            { "SERIES_DETAIL", string.Empty},
        };
        if (charaSeriesData != null) 
        {
            dict["SERIES_NAME"] = charaSeriesData["name"].ToString();
            dict["SERIES_DETAIL"] = charaSeriesData["detail"].ToString();   
        }
        return dict;
    }

    public string GetImagePathNF (ImageSize size) {
        return GetImagePathNF (size, 1);
    }

    /// <summary>
    /// The pose id puts the card's pose_id in the tens and half the rank, rounded up, in the units.
    /// For example, pose_id 3 with rank 1 or 2 gives 31, and rank 3 or 4 gives 32.
    /// </summary>
    public string GetImagePathNF (ImageSize size, int rank_id) {
        int poseId = Data["pose_id"].ToInt() * 10 + (int)System.Math.Ceiling(rank_id * 0.5);
        return Charactor.GetImagePath(size, poseId);
    }

    /// <summary>
    /// Card art path by rank: card 100 at rank 2 gives file name 100_r2 under Images/Card. The
    /// one-argument overloads use rank 1.
    /// </summary>
    public string GetImagePath (ImageSize size, int rank_id) {
        return string.Format ("Images/Card/{0}/{1}_r{2}", sizeStringList [(int)size], pk, rank_id);
    }

    public override string GetImagePath (ImageSize size) {
        return GetImagePath (size, 1);
    }

    public string GetThumbnailPath (ImageSize size, int rank_id) {
        return string.Format ("Images/CardIcon/{0}/{1}_r{2}", sizeStringList [(int)size], pk, rank_id);
    }

    public override string GetThumbnailPath (ImageSize size) {
        return GetThumbnailPath (size, 1);
    }
}
