/// <summary>
/// Constant ID strings for achievements named by chapter and level, plus two leaderboard IDs named
/// for level and chapter. Level numbers continue across chapters instead of restarting: chapter 1
/// holds levels 1 to 10, chapter 2 starts at 11, chapter 3 at 31 and chapter 4 at 71. Declaration
/// order is neither numeric nor grouped by chapter, so look entries up by name, not position. Being
/// const, each value is inlined into referencing code at compile time, so an edited ID only takes
/// effect once dependent code is rebuilt.
/// </summary>
public static class GPGSIds
{
    public const string achievement_chapter_4_level_123 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_123";
    public const string achievement_chapter_4_level_124 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_124";
    public const string achievement_chapter_4_level_125 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_125";
    public const string achievement_chapter_4_level_126 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_126";
    public const string achievement_chapter_4_level_127 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_127";
    public const string achievement_chapter_4_level_128 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_128";
    public const string achievement_chapter_4_level_129 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_129";
    public const string achievement_chapter_4_level_139 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_139";
    public const string achievement_chapter_4_level_100 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_100";
    public const string achievement_chapter_4_level_101 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_101";
    public const string achievement_chapter_4_level_102 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_102";
    public const string achievement_chapter_4_level_103 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_103";
    public const string achievement_chapter_4_level_104 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_104";
    public const string achievement_chapter_4_level_105 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_105";
    public const string achievement_chapter_4_level_106 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_106";
    public const string achievement_chapter_4_level_107 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_107";
    public const string achievement_chapter_4_level_108 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_108";
    public const string achievement_chapter_4_level_109 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_109";
    public const string achievement_chapter_1_level_1 = "ACHIEVEMENT_ID_CHAPTER_1_LEVEL_1";
    public const string achievement_chapter_1_level_2 = "ACHIEVEMENT_ID_CHAPTER_1_LEVEL_2";
    public const string achievement_chapter_1_level_3 = "ACHIEVEMENT_ID_CHAPTER_1_LEVEL_3";
    public const string achievement_chapter_1_level_4 = "ACHIEVEMENT_ID_CHAPTER_1_LEVEL_4";
    public const string achievement_chapter_1_level_5 = "ACHIEVEMENT_ID_CHAPTER_1_LEVEL_5";
    public const string achievement_chapter_1_level_6 = "ACHIEVEMENT_ID_CHAPTER_1_LEVEL_6";
    public const string achievement_chapter_1_level_7 = "ACHIEVEMENT_ID_CHAPTER_1_LEVEL_7";
    public const string achievement_chapter_1_level_8 = "ACHIEVEMENT_ID_CHAPTER_1_LEVEL_8";
    public const string achievement_chapter_1_level_9 = "ACHIEVEMENT_ID_CHAPTER_1_LEVEL_9";
    public const string achievement_chapter_4_level_113 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_113";
    public const string achievement_chapter_4_level_114 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_114";
    public const string achievement_chapter_4_level_115 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_115";
    public const string achievement_chapter_4_level_116 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_116";
    public const string achievement_chapter_4_level_117 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_117";
    public const string achievement_chapter_4_level_118 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_118";
    public const string achievement_chapter_4_level_119 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_119";
    public const string achievement_chapter_3_level_31 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_31";
    public const string achievement_chapter_3_level_32 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_32";
    public const string achievement_chapter_3_level_33 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_33";
    public const string achievement_chapter_3_level_34 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_34";
    public const string achievement_chapter_3_level_35 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_35";
    public const string achievement_chapter_3_level_36 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_36";
    public const string achievement_chapter_3_level_37 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_37";
    public const string achievement_chapter_3_level_38 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_38";
    public const string achievement_chapter_3_level_39 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_39";
    public const string leaderboard_level_leaderboard = "LEADERBOARD_ID_LEVEL";
    public const string achievement_chapter_4_level_120 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_120";
    public const string achievement_chapter_4_level_121 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_121";
    public const string achievement_chapter_4_level_122 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_122";
    public const string achievement_chapter_2_level_11 = "ACHIEVEMENT_ID_CHAPTER_2_LEVEL_11";
    public const string achievement_chapter_2_level_12 = "ACHIEVEMENT_ID_CHAPTER_2_LEVEL_12";
    public const string achievement_chapter_2_level_13 = "ACHIEVEMENT_ID_CHAPTER_2_LEVEL_13";
    public const string achievement_chapter_2_level_14 = "ACHIEVEMENT_ID_CHAPTER_2_LEVEL_14";
    public const string achievement_chapter_2_level_15 = "ACHIEVEMENT_ID_CHAPTER_2_LEVEL_15";
    public const string achievement_chapter_2_level_16 = "ACHIEVEMENT_ID_CHAPTER_2_LEVEL_16";
    public const string achievement_chapter_2_level_17 = "ACHIEVEMENT_ID_CHAPTER_2_LEVEL_17";
    public const string achievement_chapter_2_level_18 = "ACHIEVEMENT_ID_CHAPTER_2_LEVEL_18";
    public const string achievement_chapter_2_level_19 = "ACHIEVEMENT_ID_CHAPTER_2_LEVEL_19";
    public const string achievement_chapter_3_level_40 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_40";
    public const string achievement_chapter_3_level_41 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_41";
    public const string achievement_chapter_3_level_42 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_42";
    public const string achievement_chapter_3_level_43 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_43";
    public const string achievement_chapter_3_level_44 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_44";
    public const string achievement_chapter_3_level_45 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_45";
    public const string achievement_chapter_3_level_46 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_46";
    public const string achievement_chapter_3_level_47 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_47";
    public const string achievement_chapter_3_level_48 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_48";
    public const string achievement_chapter_3_level_49 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_49";
    public const string achievement_chapter_4_level_71 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_71";
    public const string achievement_chapter_4_level_72 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_72";
    public const string achievement_chapter_4_level_73 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_73";
    public const string achievement_chapter_4_level_74 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_74";
    public const string achievement_chapter_4_level_75 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_75";
    public const string achievement_chapter_4_level_76 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_76";
    public const string achievement_chapter_4_level_77 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_77";
    public const string achievement_chapter_4_level_78 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_78";
    public const string achievement_chapter_4_level_79 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_79";
    public const string achievement_chapter_4_level_131 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_131";
    public const string achievement_chapter_2_level_20 = "ACHIEVEMENT_ID_CHAPTER_2_LEVEL_20";
    public const string achievement_chapter_2_level_21 = "ACHIEVEMENT_ID_CHAPTER_2_LEVEL_21";
    public const string achievement_chapter_2_level_22 = "ACHIEVEMENT_ID_CHAPTER_2_LEVEL_22";
    public const string achievement_chapter_2_level_23 = "ACHIEVEMENT_ID_CHAPTER_2_LEVEL_23";
    public const string achievement_chapter_2_level_24 = "ACHIEVEMENT_ID_CHAPTER_2_LEVEL_24";
    public const string achievement_chapter_2_level_25 = "ACHIEVEMENT_ID_CHAPTER_2_LEVEL_25";
    public const string achievement_chapter_2_level_26 = "ACHIEVEMENT_ID_CHAPTER_2_LEVEL_26";
    public const string achievement_chapter_2_level_27 = "ACHIEVEMENT_ID_CHAPTER_2_LEVEL_27";
    public const string achievement_chapter_2_level_28 = "ACHIEVEMENT_ID_CHAPTER_2_LEVEL_28";
    public const string achievement_chapter_2_level_29 = "ACHIEVEMENT_ID_CHAPTER_2_LEVEL_29";
    public const string achievement_chapter_3_level_50 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_50";
    public const string achievement_chapter_3_level_51 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_51";
    public const string achievement_chapter_3_level_52 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_52";
    public const string achievement_chapter_3_level_53 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_53";
    public const string achievement_chapter_3_level_54 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_54";
    public const string achievement_chapter_3_level_55 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_55";
    public const string achievement_chapter_3_level_56 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_56";
    public const string achievement_chapter_3_level_57 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_57";
    public const string achievement_chapter_3_level_58 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_58";
    public const string achievement_chapter_3_level_59 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_59";
    public const string achievement_chapter_4_level_80 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_80";
    public const string achievement_chapter_4_level_81 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_81";
    public const string achievement_chapter_4_level_82 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_82";
    public const string achievement_chapter_4_level_83 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_83";
    public const string achievement_chapter_4_level_84 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_84";
    public const string achievement_chapter_4_level_85 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_85";
    public const string achievement_chapter_4_level_86 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_86";
    public const string achievement_chapter_4_level_87 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_87";
    public const string achievement_chapter_4_level_88 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_88";
    public const string achievement_chapter_4_level_89 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_89";
    public const string achievement_chapter_4_level_91 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_91";
    public const string achievement_chapter_2_level_30 = "ACHIEVEMENT_ID_CHAPTER_2_LEVEL_30";
    public const string leaderboard_chapter_leaderboard = "LEADERBOARD_ID_CHAPTER";
    public const string achievement_chapter_3_level_60 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_60";
    public const string achievement_chapter_3_level_61 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_61";
    public const string achievement_chapter_3_level_62 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_62";
    public const string achievement_chapter_3_level_63 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_63";
    public const string achievement_chapter_3_level_64 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_64";
    public const string achievement_chapter_3_level_65 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_65";
    public const string achievement_chapter_3_level_66 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_66";
    public const string achievement_chapter_3_level_67 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_67";
    public const string achievement_chapter_3_level_68 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_68";
    public const string achievement_chapter_3_level_69 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_69";
    public const string achievement_chapter_4_level_90 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_90";
    public const string achievement_chapter_1_level_10 = "ACHIEVEMENT_ID_CHAPTER_1_LEVEL_10";
    public const string achievement_chapter_4_level_92 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_92";
    public const string achievement_chapter_4_level_93 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_93";
    public const string achievement_chapter_4_level_94 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_94";
    public const string achievement_chapter_4_level_95 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_95";
    public const string achievement_chapter_4_level_96 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_96";
    public const string achievement_chapter_4_level_97 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_97";
    public const string achievement_chapter_4_level_98 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_98";
    public const string achievement_chapter_4_level_99 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_99";
    public const string achievement_chapter_4_level_130 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_130";
    public const string achievement_chapter_4_level_132 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_132";
    public const string achievement_chapter_4_level_133 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_133";
    public const string achievement_chapter_4_level_134 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_134";
    public const string achievement_chapter_4_level_135 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_135";
    public const string achievement_chapter_4_level_136 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_136";
    public const string achievement_chapter_4_level_137 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_137";
    public const string achievement_chapter_4_level_138 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_138";
    public const string achievement_chapter_3_level_70 = "ACHIEVEMENT_ID_CHAPTER_3_LEVEL_70";
    public const string achievement_chapter_4_level_110 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_110";
    public const string achievement_chapter_4_level_111 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_111";
    public const string achievement_chapter_4_level_112 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_112";
    public const string achievement_chapter_4_level_140 = "ACHIEVEMENT_ID_CHAPTER_4_LEVEL_140";
}
