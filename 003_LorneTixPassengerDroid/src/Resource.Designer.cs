#pragma warning disable 1591

namespace LorneTix.Passenger.Droid {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
    public partial class Resource {
        
        public partial class Id {
            
            public const int ALT = 2131624021;
            
            public const int CTRL = 2131624022;
            
            public const int FUNCTION = 2131624023;
            
            public const int META = 2131624024;
            
            public const int SHIFT = 2131624025;
            
            public const int SYM = 2131624026;
            
            public const int action0 = 2131624208;
            
            public const int action_bar = 2131624103;
            
            public const int action_bar_activity_content = 2131623937;
            
            public const int action_bar_container = 2131624102;
            
            public const int action_bar_root = 2131624098;
            
            public const int action_bar_spinner = 2131623938;
            
            public const int action_bar_subtitle = 2131624068;
            
            public const int action_bar_title = 2131624067;
            
            public const int action_container = 2131624205;
            
            public const int action_context_bar = 2131624104;
            
            public const int action_divider = 2131624212;
            
            public const int action_image = 2131624206;
            
            public const int action_menu_divider = 2131623939;
            
            public const int action_menu_presenter = 2131623940;
            
            public const int action_mode_bar = 2131624100;
            
            public const int action_mode_bar_stub = 2131624099;
            
            public const int action_mode_close_button = 2131624069;
            
            public const int action_text = 2131624207;
            
            public const int actions = 2131624221;
            
            public const int activity_chooser_view_content = 2131624070;
            
            public const int @add = 2131624010;
            
            public const int adjust_height = 2131623978;
            
            public const int adjust_width = 2131623979;
            
            public const int alertTitle = 2131624089;
            
            public const int all = 2131624058;
            
            public const int always = 2131624027;
            
            public const int @async = 2131624059;
            
            public const int auto = 2131623983;
            
            public const int automatic = 2131623986;
            
            public const int beginning = 2131624018;
            
            public const int blocking = 2131624060;
            
            public const int bottom = 2131623996;
            
            public const int bottomtab_navarea = 2131624119;
            
            public const int bottomtab_tabbar = 2131624120;
            
            public const int box_count = 2131623994;
            
            public const int browser_actions_header_text = 2131624122;
            
            public const int browser_actions_menu_item_icon = 2131624124;
            
            public const int browser_actions_menu_item_text = 2131624125;
            
            public const int browser_actions_menu_items = 2131624123;
            
            public const int browser_actions_menu_view = 2131624121;
            
            public const int button = 2131623995;
            
            public const int buttonPanel = 2131624076;
            
            public const int cancel_action = 2131624209;
            
            public const int cancel_button = 2131624130;
            
            public const int center = 2131623999;
            
            public const int center_horizontal = 2131624041;
            
            public const int center_vertical = 2131624042;
            
            public const int checkbox = 2131624096;
            
            public const int chronometer = 2131624217;
            
            public const int clip_horizontal = 2131624055;
            
            public const int clip_vertical = 2131624056;
            
            public const int collapseActionView = 2131624028;
            
            public const int com_facebook_body_frame = 2131624134;
            
            public const int com_facebook_button_xout = 2131624136;
            
            public const int com_facebook_device_auth_instructions = 2131624129;
            
            public const int com_facebook_fragment_container = 2131624126;
            
            public const int com_facebook_login_fragment_progress_bar = 2131624131;
            
            public const int com_facebook_smart_instructions_0 = 2131624132;
            
            public const int com_facebook_smart_instructions_or = 2131624133;
            
            public const int com_facebook_tooltip_bubble_view_bottom_pointer = 2131624138;
            
            public const int com_facebook_tooltip_bubble_view_text_body = 2131624137;
            
            public const int com_facebook_tooltip_bubble_view_top_pointer = 2131624135;
            
            public const int confirmation_code = 2131624127;
            
            public const int container = 2131624141;
            
            public const int content = 2131624092;
            
            public const int contentPanel = 2131624079;
            
            public const int coordinator = 2131624142;
            
            public const int custom = 2131624086;
            
            public const int customPanel = 2131624085;
            
            public const int dark = 2131623984;
            
            public const int decor_content_parent = 2131624101;
            
            public const int default_activity_button = 2131624073;
            
            public const int design_bottom_sheet = 2131624144;
            
            public const int design_menu_item_action_area = 2131624149;
            
            public const int design_menu_item_action_area_stub = 2131624148;
            
            public const int design_menu_item_text = 2131624147;
            
            public const int design_navigation_view = 2131624146;
            
            public const int disableHome = 2131624004;
            
            public const int display_always = 2131623987;
            
            public const int edit_query = 2131624105;
            
            public const int end = 2131624019;
            
            public const int end_padder = 2131624223;
            
            public const int enterAlways = 2131624032;
            
            public const int enterAlwaysCollapsed = 2131624033;
            
            public const int exitUntilCollapsed = 2131624034;
            
            public const int expand_activities_button = 2131624071;
            
            public const int expanded_menu = 2131624095;
            
            public const int fill = 2131624052;
            
            public const int fill_horizontal = 2131624057;
            
            public const int fill_vertical = 2131624043;
            
            public const int filled = 2131624053;
            
            public const int @fixed = 2131624050;
            
            public const int flyoutcontent_appbar = 2131624151;
            
            public const int flyoutcontent_recycler = 2131624152;
            
            public const int forever = 2131624061;
            
            public const int ghost_view = 2131623946;
            
            public const int group_divider = 2131624091;
            
            public const int hardware = 2131624065;
            
            public const int home = 2131623941;
            
            public const int homeAsUp = 2131624005;
            
            public const int hybrid = 2131623973;
            
            public const int icon = 2131624075;
            
            public const int icon_group = 2131624222;
            
            public const int icon_only = 2131623980;
            
            public const int ifRoom = 2131624029;
            
            public const int image = 2131624072;
            
            public const int info = 2131624218;
            
            public const int inline = 2131623997;
            
            public const int italic = 2131624062;
            
            public const int item_touch_helper_previous_elevation = 2131623936;
            
            public const int labeled = 2131624038;
            
            public const int large = 2131623989;
            
            public const int largeLabel = 2131624140;
            
            public const int left = 2131624000;
            
            public const int light = 2131623985;
            
            public const int line1 = 2131623964;
            
            public const int line3 = 2131623965;
            
            public const int listMode = 2131624002;
            
            public const int list_item = 2131624074;
            
            public const int loadingImage = 2131624155;
            
            public const int loadingProgressBar = 2131624153;
            
            public const int loadingProgressWheel = 2131624156;
            
            public const int lottie_layer_name = 2131623972;
            
            public const int main_appbar = 2131624224;
            
            public const int main_scrollview = 2131624227;
            
            public const int main_tablayout = 2131624226;
            
            public const int main_toolbar = 2131624225;
            
            public const int masked = 2131624234;
            
            public const int media_actions = 2131624211;
            
            public const int message = 2131624118;
            
            public const int messenger_send_button = 2131624157;
            
            public const int middle = 2131624020;
            
            public const int mini = 2131624047;
            
            public const int mr_art = 2131624186;
            
            public const int mr_cast_checkbox = 2131624171;
            
            public const int mr_cast_close_button = 2131624164;
            
            public const int mr_cast_group_icon = 2131624159;
            
            public const int mr_cast_group_name = 2131624160;
            
            public const int mr_cast_list = 2131624158;
            
            public const int mr_cast_meta = 2131624163;
            
            public const int mr_cast_meta_art = 2131624165;
            
            public const int mr_cast_meta_subtitle = 2131624167;
            
            public const int mr_cast_meta_title = 2131624166;
            
            public const int mr_cast_route_icon = 2131624169;
            
            public const int mr_cast_route_name = 2131624170;
            
            public const int mr_cast_stop_button = 2131624168;
            
            public const int mr_cast_volume_layout = 2131624172;
            
            public const int mr_cast_volume_slider = 2131624173;
            
            public const int mr_chooser_list = 2131624175;
            
            public const int mr_chooser_route_desc = 2131624178;
            
            public const int mr_chooser_route_icon = 2131624176;
            
            public const int mr_chooser_route_name = 2131624177;
            
            public const int mr_chooser_title = 2131624174;
            
            public const int mr_close = 2131624183;
            
            public const int mr_control_divider = 2131624189;
            
            public const int mr_control_playback_ctrl = 2131624200;
            
            public const int mr_control_subtitle = 2131624203;
            
            public const int mr_control_title = 2131624202;
            
            public const int mr_control_title_container = 2131624201;
            
            public const int mr_custom_control = 2131624184;
            
            public const int mr_default_control = 2131624185;
            
            public const int mr_dialog_area = 2131624180;
            
            public const int mr_dialog_header_name = 2131624195;
            
            public const int mr_expandable_area = 2131624179;
            
            public const int mr_group_expand_collapse = 2131624204;
            
            public const int mr_group_volume_route_name = 2131624161;
            
            public const int mr_group_volume_slider = 2131624162;
            
            public const int mr_media_main_control = 2131624187;
            
            public const int mr_name = 2131624182;
            
            public const int mr_picker_close_button = 2131624196;
            
            public const int mr_picker_list = 2131624197;
            
            public const int mr_picker_route_icon = 2131624198;
            
            public const int mr_picker_route_name = 2131624199;
            
            public const int mr_playback_control = 2131624188;
            
            public const int mr_title_bar = 2131624181;
            
            public const int mr_volume_control = 2131624190;
            
            public const int mr_volume_group_list = 2131624191;
            
            public const int mr_volume_item_icon = 2131624193;
            
            public const int mr_volume_slider = 2131624194;
            
            public const int mtrl_child_content_container = 2131623956;
            
            public const int mtrl_internal_children_alpha_tag = 2131623957;
            
            public const int multiply = 2131624011;
            
            public const int navigation_header_container = 2131624145;
            
            public const int never = 2131624030;
            
            public const int never_display = 2131623988;
            
            public const int none = 2131623974;
            
            public const int normal = 2131623975;
            
            public const int notification_background = 2131624220;
            
            public const int notification_main_column = 2131624214;
            
            public const int notification_main_column_container = 2131624213;
            
            public const int open_graph = 2131623991;
            
            public const int outline = 2131624054;
            
            public const int page = 2131623992;
            
            public const int parallax = 2131624045;
            
            public const int parentPanel = 2131624078;
            
            public const int parent_matrix = 2131623947;
            
            public const int pin = 2131624046;
            
            public const int progress_bar = 2131624128;
            
            public const int progress_circular = 2131623942;
            
            public const int progress_horizontal = 2131623943;
            
            public const int radio = 2131624097;
            
            public const int restart = 2131624063;
            
            public const int reverse = 2131624064;
            
            public const int right = 2131624001;
            
            public const int right_icon = 2131624219;
            
            public const int right_side = 2131624215;
            
            public const int satellite = 2131623976;
            
            public const int save_image_matrix = 2131623948;
            
            public const int save_non_transition_alpha = 2131623949;
            
            public const int save_scale_type = 2131623950;
            
            public const int screen = 2131624012;
            
            public const int scroll = 2131624035;
            
            public const int scrollIndicatorDown = 2131624084;
            
            public const int scrollIndicatorUp = 2131624080;
            
            public const int scrollView = 2131624081;
            
            public const int scrollable = 2131624051;
            
            public const int search_badge = 2131624107;
            
            public const int search_bar = 2131624106;
            
            public const int search_button = 2131624108;
            
            public const int search_close_btn = 2131624113;
            
            public const int search_edit_frame = 2131624109;
            
            public const int search_go_btn = 2131624115;
            
            public const int search_mag_icon = 2131624110;
            
            public const int search_plate = 2131624111;
            
            public const int search_src_text = 2131624112;
            
            public const int search_voice_btn = 2131624116;
            
            public const int select_dialog_listview = 2131624117;
            
            public const int selected = 2131624039;
            
            public const int shellcontent_appbar = 2131624228;
            
            public const int shellcontent_scrollview = 2131624230;
            
            public const int shellcontent_toolbar = 2131624229;
            
            public const int shortcut = 2131624093;
            
            public const int showCustom = 2131624006;
            
            public const int showHome = 2131624007;
            
            public const int showTitle = 2131624008;
            
            public const int sliding_tabs = 2131624231;
            
            public const int small = 2131623990;
            
            public const int smallLabel = 2131624139;
            
            public const int snackbar_action = 2131623958;
            
            public const int snackbar_text = 2131623959;
            
            public const int snap = 2131624036;
            
            public const int snapMargins = 2131624037;
            
            public const int software = 2131624066;
            
            public const int spacer = 2131624077;
            
            public const int split_action_bar = 2131623944;
            
            public const int src_atop = 2131624013;
            
            public const int src_in = 2131624014;
            
            public const int src_over = 2131624015;
            
            public const int standard = 2131623981;
            
            public const int start = 2131624044;
            
            public const int status_bar_latest_event_content = 2131624210;
            
            public const int stretch = 2131624049;
            
            public const int submenuarrow = 2131624094;
            
            public const int submit_area = 2131624114;
            
            public const int tabMode = 2131624003;
            
            public const int tag_transition_group = 2131623966;
            
            public const int tag_unhandled_key_event_manager = 2131623967;
            
            public const int tag_unhandled_key_listeners = 2131623968;
            
            public const int terrain = 2131623977;
            
            public const int text = 2131623969;
            
            public const int text2 = 2131623970;
            
            public const int textSpacerNoButtons = 2131624083;
            
            public const int textSpacerNoTitle = 2131624082;
            
            public const int textStart = 2131624048;
            
            public const int textViewStatus = 2131624154;
            
            public const int text_input_password_toggle = 2131624150;
            
            public const int textinput_counter = 2131623960;
            
            public const int textinput_error = 2131623961;
            
            public const int textinput_helper_text = 2131623962;
            
            public const int time = 2131624216;
            
            public const int title = 2131623971;
            
            public const int titleDividerNoCustom = 2131624090;
            
            public const int title_template = 2131624088;
            
            public const int toolbar = 2131624232;
            
            public const int top = 2131623998;
            
            public const int topPanel = 2131624087;
            
            public const int touch_outside = 2131624143;
            
            public const int transition_current_scene = 2131623951;
            
            public const int transition_layout_save = 2131623952;
            
            public const int transition_position = 2131623953;
            
            public const int transition_scene_layoutid_cache = 2131623954;
            
            public const int transition_transform = 2131623955;
            
            public const int uniform = 2131624016;
            
            public const int unknown = 2131623993;
            
            public const int unlabeled = 2131624040;
            
            public const int up = 2131623945;
            
            public const int useLogo = 2131624009;
            
            public const int view_offset_helper = 2131623963;
            
            public const int visible = 2131624233;
            
            public const int volume_item_container = 2131624192;
            
            public const int wide = 2131623982;
            
            public const int withText = 2131624031;
            
            public const int wrap_content = 2131624017;
            
            static Id() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Id() {
            }
        }
        
        public partial class Integer {
            
            public const int abc_config_activityDefaultDur = 2131361797;
            
            public const int abc_config_activityShortDur = 2131361798;
            
            public const int app_bar_elevation_anim_duration = 2131361802;
            
            public const int bottom_sheet_slide_duration = 2131361803;
            
            public const int cancel_button_image_alpha = 2131361799;
            
            public const int config_tooltipAnimTime = 2131361800;
            
            public const int design_snackbar_text_max_lines = 2131361801;
            
            public const int design_tab_indicator_anim_duration_ms = 2131361804;
            
            public const int google_play_services_version = 2131361792;
            
            public const int hide_password_duration = 2131361805;
            
            public const int mr_controller_volume_group_list_animation_duration_ms = 2131361793;
            
            public const int mr_controller_volume_group_list_fade_in_duration_ms = 2131361794;
            
            public const int mr_controller_volume_group_list_fade_out_duration_ms = 2131361795;
            
            public const int mr_update_routes_delay_ms = 2131361796;
            
            public const int mtrl_btn_anim_delay_ms = 2131361806;
            
            public const int mtrl_btn_anim_duration_ms = 2131361807;
            
            public const int mtrl_chip_anim_duration = 2131361808;
            
            public const int mtrl_tab_indicator_anim_duration_ms = 2131361809;
            
            public const int show_password_duration = 2131361810;
            
            public const int status_bar_notification_info_maxnum = 2131361811;
            
            static Integer() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Integer() {
            }
        }
        
        public partial class Interpolator {
            
            public const int mr_fast_out_slow_in = 2131165184;
            
            public const int mr_linear_out_slow_in = 2131165185;
            
            public const int mtrl_fast_out_linear_in = 2131165186;
            
            public const int mtrl_fast_out_slow_in = 2131165187;
            
            public const int mtrl_linear = 2131165188;
            
            public const int mtrl_linear_out_slow_in = 2131165189;
            
            static Interpolator() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Interpolator() {
            }
        }
        
        public partial class Layout {
            
            public const int abc_action_bar_title_item = 2130968576;
            
            public const int abc_action_bar_up_container = 2130968577;
            
            public const int abc_action_menu_item_layout = 2130968578;
            
            public const int abc_action_menu_layout = 2130968579;
            
            public const int abc_action_mode_bar = 2130968580;
            
            public const int abc_action_mode_close_item_material = 2130968581;
            
            public const int abc_activity_chooser_view = 2130968582;
            
            public const int abc_activity_chooser_view_list_item = 2130968583;
            
            public const int abc_alert_dialog_button_bar_material = 2130968584;
            
            public const int abc_alert_dialog_material = 2130968585;
            
            public const int abc_alert_dialog_title_material = 2130968586;
            
            public const int abc_cascading_menu_item_layout = 2130968587;
            
            public const int abc_dialog_title_material = 2130968588;
            
            public const int abc_expanded_menu_layout = 2130968589;
            
            public const int abc_list_menu_item_checkbox = 2130968590;
            
            public const int abc_list_menu_item_icon = 2130968591;
            
            public const int abc_list_menu_item_layout = 2130968592;
            
            public const int abc_list_menu_item_radio = 2130968593;
            
            public const int abc_popup_menu_header_item_layout = 2130968594;
            
            public const int abc_popup_menu_item_layout = 2130968595;
            
            public const int abc_screen_content_include = 2130968596;
            
            public const int abc_screen_simple = 2130968597;
            
            public const int abc_screen_simple_overlay_action_mode = 2130968598;
            
            public const int abc_screen_toolbar = 2130968599;
            
            public const int abc_search_dropdown_item_icons_2line = 2130968600;
            
            public const int abc_search_view = 2130968601;
            
            public const int abc_select_dialog_material = 2130968602;
            
            public const int abc_tooltip = 2130968603;
            
            public const int BottomTabLayout = 2130968604;
            
            public const int browser_actions_context_menu_page = 2130968605;
            
            public const int browser_actions_context_menu_row = 2130968606;
            
            public const int com_facebook_activity_layout = 2130968607;
            
            public const int com_facebook_device_auth_dialog_fragment = 2130968608;
            
            public const int com_facebook_login_fragment = 2130968609;
            
            public const int com_facebook_smart_device_dialog_fragment = 2130968610;
            
            public const int com_facebook_tooltip_bubble = 2130968611;
            
            public const int design_bottom_navigation_item = 2130968612;
            
            public const int design_bottom_sheet_dialog = 2130968613;
            
            public const int design_layout_snackbar = 2130968614;
            
            public const int design_layout_snackbar_include = 2130968615;
            
            public const int design_layout_tab_icon = 2130968616;
            
            public const int design_layout_tab_text = 2130968617;
            
            public const int design_menu_item_action_area = 2130968618;
            
            public const int design_navigation_item = 2130968619;
            
            public const int design_navigation_item_header = 2130968620;
            
            public const int design_navigation_item_separator = 2130968621;
            
            public const int design_navigation_item_subheader = 2130968622;
            
            public const int design_navigation_menu = 2130968623;
            
            public const int design_navigation_menu_item = 2130968624;
            
            public const int design_text_input_password_icon = 2130968625;
            
            public const int FlyoutContent = 2130968626;
            
            public const int loading = 2130968627;
            
            public const int loadingimage = 2130968628;
            
            public const int loadingprogress = 2130968629;
            
            public const int messenger_button_send_blue_large = 2130968630;
            
            public const int messenger_button_send_blue_round = 2130968631;
            
            public const int messenger_button_send_blue_small = 2130968632;
            
            public const int messenger_button_send_white_large = 2130968633;
            
            public const int messenger_button_send_white_round = 2130968634;
            
            public const int messenger_button_send_white_small = 2130968635;
            
            public const int mr_cast_dialog = 2130968636;
            
            public const int mr_cast_group_item = 2130968637;
            
            public const int mr_cast_group_volume_item = 2130968638;
            
            public const int mr_cast_media_metadata = 2130968639;
            
            public const int mr_cast_route_item = 2130968640;
            
            public const int mr_chooser_dialog = 2130968641;
            
            public const int mr_chooser_list_item = 2130968642;
            
            public const int mr_controller_material_dialog_b = 2130968643;
            
            public const int mr_controller_volume_item = 2130968644;
            
            public const int mr_dialog_header_item = 2130968645;
            
            public const int mr_picker_dialog = 2130968646;
            
            public const int mr_picker_route_item = 2130968647;
            
            public const int mr_playback_control = 2130968648;
            
            public const int mr_volume_control = 2130968649;
            
            public const int mtrl_layout_snackbar = 2130968650;
            
            public const int mtrl_layout_snackbar_include = 2130968651;
            
            public const int notification_action = 2130968652;
            
            public const int notification_action_tombstone = 2130968653;
            
            public const int notification_media_action = 2130968654;
            
            public const int notification_media_cancel_action = 2130968655;
            
            public const int notification_template_big_media = 2130968656;
            
            public const int notification_template_big_media_custom = 2130968657;
            
            public const int notification_template_big_media_narrow = 2130968658;
            
            public const int notification_template_big_media_narrow_custom = 2130968659;
            
            public const int notification_template_custom_big = 2130968660;
            
            public const int notification_template_icon_group = 2130968661;
            
            public const int notification_template_lines_media = 2130968662;
            
            public const int notification_template_media = 2130968663;
            
            public const int notification_template_media_custom = 2130968664;
            
            public const int notification_template_part_chronometer = 2130968665;
            
            public const int notification_template_part_time = 2130968666;
            
            public const int RootLayout = 2130968667;
            
            public const int select_dialog_item_material = 2130968668;
            
            public const int select_dialog_multichoice_material = 2130968669;
            
            public const int select_dialog_singlechoice_material = 2130968670;
            
            public const int ShellContent = 2130968671;
            
            public const int support_simple_spinner_dropdown_item = 2130968672;
            
            public const int Tabbar = 2130968673;
            
            public const int Toolbar = 2130968674;
            
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }
        
        public partial class Mipmap {
            
            public const int ic_launcher = 2130903040;
            
            static Mipmap() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Mipmap() {
            }
        }
        
        public partial class String {
            
            public const int abc_action_bar_home_description = 2131296329;
            
            public const int abc_action_bar_up_description = 2131296330;
            
            public const int abc_action_menu_overflow_description = 2131296331;
            
            public const int abc_action_mode_done = 2131296332;
            
            public const int abc_activity_chooser_view_see_all = 2131296333;
            
            public const int abc_activitychooserview_choose_application = 2131296334;
            
            public const int abc_capital_off = 2131296335;
            
            public const int abc_capital_on = 2131296336;
            
            public const int abc_font_family_body_1_material = 2131296357;
            
            public const int abc_font_family_body_2_material = 2131296358;
            
            public const int abc_font_family_button_material = 2131296359;
            
            public const int abc_font_family_caption_material = 2131296360;
            
            public const int abc_font_family_display_1_material = 2131296361;
            
            public const int abc_font_family_display_2_material = 2131296362;
            
            public const int abc_font_family_display_3_material = 2131296363;
            
            public const int abc_font_family_display_4_material = 2131296364;
            
            public const int abc_font_family_headline_material = 2131296365;
            
            public const int abc_font_family_menu_material = 2131296366;
            
            public const int abc_font_family_subhead_material = 2131296367;
            
            public const int abc_font_family_title_material = 2131296368;
            
            public const int abc_menu_alt_shortcut_label = 2131296337;
            
            public const int abc_menu_ctrl_shortcut_label = 2131296338;
            
            public const int abc_menu_delete_shortcut_label = 2131296339;
            
            public const int abc_menu_enter_shortcut_label = 2131296340;
            
            public const int abc_menu_function_shortcut_label = 2131296341;
            
            public const int abc_menu_meta_shortcut_label = 2131296342;
            
            public const int abc_menu_shift_shortcut_label = 2131296343;
            
            public const int abc_menu_space_shortcut_label = 2131296344;
            
            public const int abc_menu_sym_shortcut_label = 2131296345;
            
            public const int abc_prepend_shortcut_label = 2131296346;
            
            public const int abc_search_hint = 2131296347;
            
            public const int abc_searchview_description_clear = 2131296348;
            
            public const int abc_searchview_description_query = 2131296349;
            
            public const int abc_searchview_description_search = 2131296350;
            
            public const int abc_searchview_description_submit = 2131296351;
            
            public const int abc_searchview_description_voice = 2131296352;
            
            public const int abc_shareactionprovider_share_with = 2131296353;
            
            public const int abc_shareactionprovider_share_with_application = 2131296354;
            
            public const int abc_toolbar_collapse_description = 2131296355;
            
            public const int app_name = 2131296387;
            
            public const int appbar_scrolling_view_behavior = 2131296369;
            
            public const int bottom_sheet_behavior = 2131296370;
            
            public const int character_counter_content_description = 2131296371;
            
            public const int character_counter_pattern = 2131296372;
            
            public const int com_facebook_device_auth_instructions = 2131296282;
            
            public const int com_facebook_image_download_unknown_error = 2131296283;
            
            public const int com_facebook_internet_permission_error_message = 2131296284;
            
            public const int com_facebook_internet_permission_error_title = 2131296285;
            
            public const int com_facebook_like_button_liked = 2131296286;
            
            public const int com_facebook_like_button_not_liked = 2131296287;
            
            public const int com_facebook_loading = 2131296288;
            
            public const int com_facebook_loginview_cancel_action = 2131296289;
            
            public const int com_facebook_loginview_log_in_button = 2131296290;
            
            public const int com_facebook_loginview_log_in_button_continue = 2131296291;
            
            public const int com_facebook_loginview_log_in_button_long = 2131296292;
            
            public const int com_facebook_loginview_log_out_action = 2131296293;
            
            public const int com_facebook_loginview_log_out_button = 2131296294;
            
            public const int com_facebook_loginview_logged_in_as = 2131296295;
            
            public const int com_facebook_loginview_logged_in_using_facebook = 2131296296;
            
            public const int com_facebook_send_button_text = 2131296297;
            
            public const int com_facebook_share_button_text = 2131296298;
            
            public const int com_facebook_smart_device_instructions = 2131296299;
            
            public const int com_facebook_smart_device_instructions_or = 2131296300;
            
            public const int com_facebook_smart_login_confirmation_cancel = 2131296301;
            
            public const int com_facebook_smart_login_confirmation_continue_as = 2131296302;
            
            public const int com_facebook_smart_login_confirmation_title = 2131296303;
            
            public const int com_facebook_tooltip_default = 2131296304;
            
            public const int common_google_play_services_enable_button = 2131296264;
            
            public const int common_google_play_services_enable_text = 2131296265;
            
            public const int common_google_play_services_enable_title = 2131296266;
            
            public const int common_google_play_services_install_button = 2131296267;
            
            public const int common_google_play_services_install_text = 2131296268;
            
            public const int common_google_play_services_install_title = 2131296269;
            
            public const int common_google_play_services_notification_ticker = 2131296270;
            
            public const int common_google_play_services_unknown_issue = 2131296263;
            
            public const int common_google_play_services_unsupported_text = 2131296271;
            
            public const int common_google_play_services_update_button = 2131296272;
            
            public const int common_google_play_services_update_text = 2131296273;
            
            public const int common_google_play_services_update_title = 2131296274;
            
            public const int common_google_play_services_updating_text = 2131296275;
            
            public const int common_google_play_services_wear_update_text = 2131296276;
            
            public const int common_open_on_phone = 2131296277;
            
            public const int common_signin_button_text = 2131296278;
            
            public const int common_signin_button_text_long = 2131296279;
            
            public const int default_web_client_id = 2131296258;
            
            public const int fab_transformation_scrim_behavior = 2131296373;
            
            public const int fab_transformation_sheet_behavior = 2131296374;
            
            public const int facebook_app_id = 2131296388;
            
            public const int fb_login_protocol_scheme = 2131296389;
            
            public const int fcm_fallback_notification_channel_label = 2131296280;
            
            public const int firebase_database_url = 2131296259;
            
            public const int gcm_defaultSenderId = 2131296256;
            
            public const int google_api_key = 2131296260;
            
            public const int google_app_id = 2131296257;
            
            public const int google_crash_reporting_api_key = 2131296261;
            
            public const int google_storage_bucket = 2131296262;
            
            public const int hello = 2131296386;
            
            public const int hide_bottom_view_on_scroll_behavior = 2131296375;
            
            public const int library_name = 2131296383;
            
            public const int messenger_send_button_text = 2131296281;
            
            public const int mr_button_content_description = 2131296305;
            
            public const int mr_cast_button_connected = 2131296306;
            
            public const int mr_cast_button_connecting = 2131296307;
            
            public const int mr_cast_button_disconnected = 2131296308;
            
            public const int mr_cast_dialog_title_view_placeholder = 2131296326;
            
            public const int mr_chooser_searching = 2131296309;
            
            public const int mr_chooser_title = 2131296310;
            
            public const int mr_controller_album_art = 2131296311;
            
            public const int mr_controller_casting_screen = 2131296312;
            
            public const int mr_controller_close_description = 2131296313;
            
            public const int mr_controller_collapse_group = 2131296314;
            
            public const int mr_controller_disconnect = 2131296315;
            
            public const int mr_controller_expand_group = 2131296316;
            
            public const int mr_controller_no_info_available = 2131296317;
            
            public const int mr_controller_no_media_selected = 2131296318;
            
            public const int mr_controller_pause = 2131296319;
            
            public const int mr_controller_play = 2131296320;
            
            public const int mr_controller_stop = 2131296321;
            
            public const int mr_controller_stop_casting = 2131296322;
            
            public const int mr_controller_volume_slider = 2131296323;
            
            public const int mr_dialog_device_header = 2131296327;
            
            public const int mr_dialog_route_header = 2131296328;
            
            public const int mr_system_route_name = 2131296324;
            
            public const int mr_user_route_category_name = 2131296325;
            
            public const int mtrl_chip_close_icon_content_description = 2131296376;
            
            public const int password_toggle_content_description = 2131296377;
            
            public const int path_password_eye = 2131296378;
            
            public const int path_password_eye_mask_strike_through = 2131296379;
            
            public const int path_password_eye_mask_visible = 2131296380;
            
            public const int path_password_strike_through = 2131296381;
            
            public const int search_menu_title = 2131296356;
            
            public const int sfnumericupdown_decrement_button_accessibility_label = 2131296384;
            
            public const int sfnumericupdown_increment_button_accessibility_label = 2131296385;
            
            public const int status_bar_notification_info_overflow = 2131296382;
            
            static String() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private String() {
            }
        }

        public partial class Style {
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
        
        public class Xml {
            
            // aapt resource value: 2131230720
            public const int file_paths = 2131230720;
            
            // aapt resource value: 2131230721
            public const int xamarin_essentials_fileprovider_file_paths = 2131230721;
            
            static Xml() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Xml() {
            }
        }

		public partial class Styleable {
			
			public static int[] ActionBar;
			public static int[] ActionBarLayout;
			public static int[] ActionMenuItemView;
			public static int[] ActionMode;
			public static int[] ActivityChooserView;
			public static int[] AlertDialog;
			public static int[] AnimatedStateListDrawableCompat;
			public static int[] AnimatedStateListDrawableItem;
			public static int[] AnimatedStateListDrawableTransition;
			public static int[] AppBarLayout;
			public static int[] AppBarLayoutStates;
			public static int[] AppBarLayout_Layout;
			public static int[] AppCompatImageView;
			public static int[] AppCompatSeekBar;
			public static int[] AppCompatTextHelper;
			public static int[] AppCompatTextView;
			public static int[] AppCompatTheme;
			public static int[] BottomAppBar;
			public static int[] BottomNavigationView;
			public static int[] BottomSheetBehavior_Layout;
			public static int[] ButtonBarLayout;
			public static int[] CardView;
			public static int[] Chip;
			public static int[] ChipGroup;
			public static int[] CollapsingToolbarLayout;
			public static int[] CollapsingToolbarLayout_Layout;
			public static int[] ColorStateListItem;
			public static int[] CompoundButton;
			public static int[] CoordinatorLayout;
			public static int[] CoordinatorLayout_Layout;
			public static int[] DesignTheme;
			public static int[] DrawerArrowToggle;
			public static int[] FloatingActionButton;
			public static int[] FloatingActionButton_Behavior_Layout;
			public static int[] FlowLayout;
			public static int[] FontFamily;
			public static int[] FontFamilyFont;
			public static int[] ForegroundLinearLayout;
			public static int[] GradientColor;
			public static int[] GradientColorItem;
			public static int[] LinearLayoutCompat;
			public static int[] LinearLayoutCompat_Layout;
			public static int[] ListPopupWindow;
			public static int[] LoadingImageView;
			public static int[] LottieAnimationView;
			public static int[] MapAttrs;
			public static int[] MaterialButton;
			public static int[] MaterialCardView;
			public static int[] MaterialComponentsTheme;
			public static int[] MediaRouteButton;
			public static int[] MenuGroup;
			public static int[] MenuItem;
			public static int[] MenuView;
			public static int[] NavigationView;
			public static int[] PopupWindow;
			public static int[] PopupWindowBackgroundState;
			public static int[] ProgressWheel;
			public static int[] RecycleListView;
			public static int[] RecyclerView;
			public static int[] ScrimInsetsFrameLayout;
			public static int[] ScrollingViewBehavior_Layout;
			public static int[] SearchView;
			public static int[] SignInButton;
			public static int[] Snackbar;
			public static int[] SnackbarLayout;
			public static int[] Spinner;
			public static int[] StateListDrawable;
			public static int[] StateListDrawableItem;
			public static int[] SwitchCompat;
			public static int[] TabItem;
			public static int[] TabLayout;
			public static int[] TextAppearance;
			public static int[] TextInputLayout;
			public static int[] ThemeEnforcement;
			public static int[] Toolbar;
			public static int[] View;
			public static int[] ViewBackgroundHelper;
			public static int[] ViewStubCompat;
			public static int[] com_facebook_like_view;
			public static int[] com_facebook_login_view;
			public static int[] com_facebook_profile_picture_view;
			
			static Styleable() {
				global::LorneTix.Passenger.Droid.Resource.Styleable.ActionBar = new int[] {
						2130772045,
						2130772047,
						2130772048,
						2130772049,
						2130772050,
						2130772051,
						2130772052,
						2130772053,
						2130772054,
						2130772055,
						2130772056,
						2130772057,
						2130772058,
						2130772059,
						2130772060,
						2130772061,
						2130772062,
						2130772063,
						2130772064,
						2130772065,
						2130772066,
						2130772067,
						2130772068,
						2130772069,
						2130772070,
						2130772071,
						2130772072,
						2130772073,
						2130772148};
				global::LorneTix.Passenger.Droid.Resource.Styleable.ActionBarLayout = new int[] {
						16842931};
				global::LorneTix.Passenger.Droid.Resource.Styleable.ActionMenuItemView = new int[] {
						16843071};
				global::LorneTix.Passenger.Droid.Resource.Styleable.ActionMode = new int[] {
						2130772045,
						2130772051,
						2130772052,
						2130772056,
						2130772058,
						2130772074};
				global::LorneTix.Passenger.Droid.Resource.Styleable.ActivityChooserView = new int[] {
						2130772075,
						2130772076};
				global::LorneTix.Passenger.Droid.Resource.Styleable.AlertDialog = new int[] {
						16842994,
						2130772077,
						2130772078,
						2130772079,
						2130772080,
						2130772081,
						2130772082,
						2130772083};
				global::LorneTix.Passenger.Droid.Resource.Styleable.AnimatedStateListDrawableCompat = new int[] {
						16843036,
						16843156,
						16843157,
						16843158,
						16843532,
						16843533};
				global::LorneTix.Passenger.Droid.Resource.Styleable.AnimatedStateListDrawableItem = new int[] {
						16842960,
						16843161};
				global::LorneTix.Passenger.Droid.Resource.Styleable.AnimatedStateListDrawableTransition = new int[] {
						16843161,
						16843849,
						16843850,
						16843851};
				global::LorneTix.Passenger.Droid.Resource.Styleable.AppBarLayout = new int[] {
						16842964,
						16843919,
						16844096,
						2130772072,
						2130772328,
						2130772329};
				global::LorneTix.Passenger.Droid.Resource.Styleable.AppBarLayoutStates = new int[] {
						2130772330,
						2130772331,
						2130772332,
						2130772333};
				global::LorneTix.Passenger.Droid.Resource.Styleable.AppBarLayout_Layout = new int[] {
						2130772334,
						2130772335};
				global::LorneTix.Passenger.Droid.Resource.Styleable.AppCompatImageView = new int[] {
						16843033,
						2130772084,
						2130772085,
						2130772086};
				global::LorneTix.Passenger.Droid.Resource.Styleable.AppCompatSeekBar = new int[] {
						16843074,
						2130772087,
						2130772088,
						2130772089};
				global::LorneTix.Passenger.Droid.Resource.Styleable.AppCompatTextHelper = new int[] {
						16842804,
						16843117,
						16843118,
						16843119,
						16843120,
						16843666,
						16843667};
				global::LorneTix.Passenger.Droid.Resource.Styleable.AppCompatTextView = new int[] {
						16842804,
						2130772090,
						2130772091,
						2130772092,
						2130772093,
						2130772094,
						2130772095,
						2130772096,
						2130772097,
						2130772098,
						2130772099};
				global::LorneTix.Passenger.Droid.Resource.Styleable.AppCompatTheme = new int[] {
						16842839,
						16842926,
						2130772100,
						2130772101,
						2130772102,
						2130772103,
						2130772104,
						2130772105,
						2130772106,
						2130772107,
						2130772108,
						2130772109,
						2130772110,
						2130772111,
						2130772112,
						2130772113,
						2130772114,
						2130772115,
						2130772116,
						2130772117,
						2130772118,
						2130772119,
						2130772120,
						2130772121,
						2130772122,
						2130772123,
						2130772124,
						2130772125,
						2130772126,
						2130772127,
						2130772128,
						2130772129,
						2130772130,
						2130772131,
						2130772132,
						2130772133,
						2130772134,
						2130772135,
						2130772136,
						2130772137,
						2130772138,
						2130772139,
						2130772140,
						2130772141,
						2130772142,
						2130772143,
						2130772144,
						2130772145,
						2130772146,
						2130772147,
						2130772148,
						2130772149,
						2130772150,
						2130772151,
						2130772152,
						2130772153,
						2130772154,
						2130772155,
						2130772156,
						2130772157,
						2130772158,
						2130772159,
						2130772160,
						2130772161,
						2130772162,
						2130772163,
						2130772164,
						2130772165,
						2130772166,
						2130772167,
						2130772168,
						2130772169,
						2130772170,
						2130772171,
						2130772172,
						2130772173,
						2130772174,
						2130772175,
						2130772176,
						2130772177,
						2130772178,
						2130772179,
						2130772180,
						2130772181,
						2130772182,
						2130772183,
						2130772184,
						2130772185,
						2130772186,
						2130772187,
						2130772188,
						2130772189,
						2130772190,
						2130772191,
						2130772192,
						2130772193,
						2130772194,
						2130772195,
						2130772196,
						2130772197,
						2130772198,
						2130772199,
						2130772200,
						2130772201,
						2130772202,
						2130772203,
						2130772204,
						2130772205,
						2130772206,
						2130772207,
						2130772208,
						2130772209,
						2130772210,
						2130772211,
						2130772212,
						2130772213,
						2130772214,
						2130772215,
						2130772216,
						2130772217,
						2130772218};
				global::LorneTix.Passenger.Droid.Resource.Styleable.BottomAppBar = new int[] {
						2130772293,
						2130772336,
						2130772337,
						2130772338,
						2130772339,
						2130772340};
				global::LorneTix.Passenger.Droid.Resource.Styleable.BottomNavigationView = new int[] {
						2130772072,
						2130772341,
						2130772342,
						2130772343,
						2130772344,
						2130772345,
						2130772413,
						2130772414,
						2130772415,
						2130772416};
				global::LorneTix.Passenger.Droid.Resource.Styleable.BottomSheetBehavior_Layout = new int[] {
						2130772346,
						2130772347,
						2130772348,
						2130772349};
				global::LorneTix.Passenger.Droid.Resource.Styleable.ButtonBarLayout = new int[] {
						2130772219};
				global::LorneTix.Passenger.Droid.Resource.Styleable.CardView = new int[] {
						16843071,
						16843072,
						2130772033,
						2130772034,
						2130772035,
						2130772036,
						2130772037,
						2130772038,
						2130772039,
						2130772040,
						2130772041,
						2130772042,
						2130772043};
				global::LorneTix.Passenger.Droid.Resource.Styleable.Chip = new int[] {
						16842804,
						16842923,
						16843039,
						16843087,
						16843237,
						2130772253,
						2130772304,
						2130772308,
						2130772310,
						2130772350,
						2130772351,
						2130772352,
						2130772353,
						2130772354,
						2130772355,
						2130772356,
						2130772357,
						2130772358,
						2130772359,
						2130772360,
						2130772361,
						2130772362,
						2130772363,
						2130772364,
						2130772365,
						2130772366,
						2130772367,
						2130772368,
						2130772369,
						2130772370,
						2130772371,
						2130772372,
						2130772373,
						2130772374};
				global::LorneTix.Passenger.Droid.Resource.Styleable.ChipGroup = new int[] {
						2130772375,
						2130772376,
						2130772377,
						2130772378,
						2130772379,
						2130772380};
				global::LorneTix.Passenger.Droid.Resource.Styleable.CollapsingToolbarLayout = new int[] {
						2130772047,
						2130772381,
						2130772382,
						2130772383,
						2130772384,
						2130772385,
						2130772386,
						2130772387,
						2130772388,
						2130772389,
						2130772390,
						2130772391,
						2130772392,
						2130772393,
						2130772394,
						2130772395};
				global::LorneTix.Passenger.Droid.Resource.Styleable.CollapsingToolbarLayout_Layout = new int[] {
						2130772396,
						2130772397};
				global::LorneTix.Passenger.Droid.Resource.Styleable.ColorStateListItem = new int[] {
						16843173,
						16843551,
						2130772488};
				global::LorneTix.Passenger.Droid.Resource.Styleable.CompoundButton = new int[] {
						16843015,
						2130772220,
						2130772221};
				global::LorneTix.Passenger.Droid.Resource.Styleable.CoordinatorLayout = new int[] {
						2130772480,
						2130772481};
				global::LorneTix.Passenger.Droid.Resource.Styleable.CoordinatorLayout_Layout = new int[] {
						16842931,
						2130772482,
						2130772483,
						2130772484,
						2130772485,
						2130772486,
						2130772487};
				global::LorneTix.Passenger.Droid.Resource.Styleable.DesignTheme = new int[] {
						2130772297,
						2130772298};
				global::LorneTix.Passenger.Droid.Resource.Styleable.DrawerArrowToggle = new int[] {
						2130772222,
						2130772223,
						2130772224,
						2130772225,
						2130772226,
						2130772227,
						2130772228,
						2130772229};
				global::LorneTix.Passenger.Droid.Resource.Styleable.FloatingActionButton = new int[] {
						2130772072,
						2130772293,
						2130772294,
						2130772304,
						2130772308,
						2130772310,
						2130772398,
						2130772399,
						2130772400,
						2130772401,
						2130772402,
						2130772403,
						2130772404};
				global::LorneTix.Passenger.Droid.Resource.Styleable.FloatingActionButton_Behavior_Layout = new int[] {
						2130772405};
				global::LorneTix.Passenger.Droid.Resource.Styleable.FlowLayout = new int[] {
						2130772406,
						2130772407};
				global::LorneTix.Passenger.Droid.Resource.Styleable.FontFamily = new int[] {
						2130772489,
						2130772490,
						2130772491,
						2130772492,
						2130772493,
						2130772494};
				global::LorneTix.Passenger.Droid.Resource.Styleable.FontFamilyFont = new int[] {
						16844082,
						16844083,
						16844095,
						16844143,
						16844144,
						2130772495,
						2130772496,
						2130772497,
						2130772498,
						2130772499};
				global::LorneTix.Passenger.Droid.Resource.Styleable.ForegroundLinearLayout = new int[] {
						16843017,
						16843264,
						2130772408};
				global::LorneTix.Passenger.Droid.Resource.Styleable.GradientColor = new int[] {
						16843165,
						16843166,
						16843169,
						16843170,
						16843171,
						16843172,
						16843265,
						16843275,
						16844048,
						16844049,
						16844050,
						16844051};
				global::LorneTix.Passenger.Droid.Resource.Styleable.GradientColorItem = new int[] {
						16843173,
						16844052};
				global::LorneTix.Passenger.Droid.Resource.Styleable.LinearLayoutCompat = new int[] {
						16842927,
						16842948,
						16843046,
						16843047,
						16843048,
						2130772055,
						2130772230,
						2130772231,
						2130772232};
				global::LorneTix.Passenger.Droid.Resource.Styleable.LinearLayoutCompat_Layout = new int[] {
						16842931,
						16842996,
						16842997,
						16843137};
				global::LorneTix.Passenger.Droid.Resource.Styleable.ListPopupWindow = new int[] {
						16843436,
						16843437};
				global::LorneTix.Passenger.Droid.Resource.Styleable.LoadingImageView = new int[] {
						2130771991,
						2130771992,
						2130771993};
				global::LorneTix.Passenger.Droid.Resource.Styleable.LottieAnimationView = new int[] {
						2130772500,
						2130772501,
						2130772502,
						2130772503,
						2130772504,
						2130772505,
						2130772506,
						2130772507,
						2130772508,
						2130772509,
						2130772510,
						2130772511,
						2130772512,
						2130772513};
				global::LorneTix.Passenger.Droid.Resource.Styleable.MapAttrs = new int[] {
						2130771968,
						2130771969,
						2130771970,
						2130771971,
						2130771972,
						2130771973,
						2130771974,
						2130771975,
						2130771976,
						2130771977,
						2130771978,
						2130771979,
						2130771980,
						2130771981,
						2130771982,
						2130771983,
						2130771984,
						2130771985,
						2130771986,
						2130771987,
						2130771988,
						2130771989,
						2130771990};
				global::LorneTix.Passenger.Droid.Resource.Styleable.MaterialButton = new int[] {
						16843191,
						16843192,
						16843193,
						16843194,
						2130772053,
						2130772241,
						2130772242,
						2130772293,
						2130772294,
						2130772308,
						2130772311,
						2130772312,
						2130772409,
						2130772410,
						2130772411,
						2130772412};
				global::LorneTix.Passenger.Droid.Resource.Styleable.MaterialCardView = new int[] {
						2130772311,
						2130772312};
				global::LorneTix.Passenger.Droid.Resource.Styleable.MaterialComponentsTheme = new int[] {
						2130772183,
						2130772184,
						2130772185,
						2130772192,
						2130772206,
						2130772297,
						2130772298,
						2130772299,
						2130772300,
						2130772301,
						2130772302,
						2130772303,
						2130772305,
						2130772306,
						2130772307,
						2130772309,
						2130772313,
						2130772314,
						2130772315,
						2130772316,
						2130772317,
						2130772318,
						2130772319,
						2130772320,
						2130772321,
						2130772322,
						2130772323,
						2130772324,
						2130772325,
						2130772326,
						2130772327,
						2130772424};
				global::LorneTix.Passenger.Droid.Resource.Styleable.MediaRouteButton = new int[] {
						16843071,
						16843072,
						2130772030,
						2130772031};
				global::LorneTix.Passenger.Droid.Resource.Styleable.MenuGroup = new int[] {
						16842766,
						16842960,
						16843156,
						16843230,
						16843231,
						16843232};
				global::LorneTix.Passenger.Droid.Resource.Styleable.MenuItem = new int[] {
						16842754,
						16842766,
						16842960,
						16843014,
						16843156,
						16843230,
						16843231,
						16843233,
						16843234,
						16843235,
						16843236,
						16843237,
						16843375,
						2130772233,
						2130772234,
						2130772235,
						2130772236,
						2130772237,
						2130772238,
						2130772239,
						2130772240,
						2130772241,
						2130772242};
				global::LorneTix.Passenger.Droid.Resource.Styleable.MenuView = new int[] {
						16842926,
						16843052,
						16843053,
						16843054,
						16843055,
						16843056,
						16843057,
						2130772243,
						2130772244};
				global::LorneTix.Passenger.Droid.Resource.Styleable.NavigationView = new int[] {
						16842964,
						16842973,
						16843039,
						2130772072,
						2130772413,
						2130772414,
						2130772415,
						2130772416,
						2130772417,
						2130772418,
						2130772419,
						2130772420};
				global::LorneTix.Passenger.Droid.Resource.Styleable.PopupWindow = new int[] {
						16843126,
						16843465,
						2130772245};
				global::LorneTix.Passenger.Droid.Resource.Styleable.PopupWindowBackgroundState = new int[] {
						2130772246};
				global::LorneTix.Passenger.Droid.Resource.Styleable.ProgressWheel = new int[] {
						2130772514,
						2130772515,
						2130772516,
						2130772517,
						2130772518,
						2130772519,
						2130772520,
						2130772521,
						2130772522,
						2130772523,
						2130772524,
						2130772525};
				global::LorneTix.Passenger.Droid.Resource.Styleable.RecycleListView = new int[] {
						2130772247,
						2130772248};
				global::LorneTix.Passenger.Droid.Resource.Styleable.RecyclerView = new int[] {
						16842948,
						16842993,
						2130772009,
						2130772010,
						2130772011,
						2130772012,
						2130772013,
						2130772014,
						2130772015,
						2130772016,
						2130772017};
				global::LorneTix.Passenger.Droid.Resource.Styleable.ScrimInsetsFrameLayout = new int[] {
						2130772421};
				global::LorneTix.Passenger.Droid.Resource.Styleable.ScrollingViewBehavior_Layout = new int[] {
						2130772422};
				global::LorneTix.Passenger.Droid.Resource.Styleable.SearchView = new int[] {
						16842970,
						16843039,
						16843296,
						16843364,
						2130772249,
						2130772250,
						2130772251,
						2130772252,
						2130772253,
						2130772254,
						2130772255,
						2130772256,
						2130772257,
						2130772258,
						2130772259,
						2130772260,
						2130772261};
				global::LorneTix.Passenger.Droid.Resource.Styleable.SignInButton = new int[] {
						2130771994,
						2130771995,
						2130771996};
				global::LorneTix.Passenger.Droid.Resource.Styleable.Snackbar = new int[] {
						2130772423,
						2130772424};
				global::LorneTix.Passenger.Droid.Resource.Styleable.SnackbarLayout = new int[] {
						16843039,
						2130772072,
						2130772425};
				global::LorneTix.Passenger.Droid.Resource.Styleable.Spinner = new int[] {
						16842930,
						16843126,
						16843131,
						16843362,
						2130772073};
				global::LorneTix.Passenger.Droid.Resource.Styleable.StateListDrawable = new int[] {
						16843036,
						16843156,
						16843157,
						16843158,
						16843532,
						16843533};
				global::LorneTix.Passenger.Droid.Resource.Styleable.StateListDrawableItem = new int[] {
						16843161};
				global::LorneTix.Passenger.Droid.Resource.Styleable.SwitchCompat = new int[] {
						16843044,
						16843045,
						16843074,
						2130772262,
						2130772263,
						2130772264,
						2130772265,
						2130772266,
						2130772267,
						2130772268,
						2130772269,
						2130772270,
						2130772271,
						2130772272};
				global::LorneTix.Passenger.Droid.Resource.Styleable.TabItem = new int[] {
						16842754,
						16842994,
						16843087};
				global::LorneTix.Passenger.Droid.Resource.Styleable.TabLayout = new int[] {
						2130772426,
						2130772427,
						2130772428,
						2130772429,
						2130772430,
						2130772431,
						2130772432,
						2130772433,
						2130772434,
						2130772435,
						2130772436,
						2130772437,
						2130772438,
						2130772439,
						2130772440,
						2130772441,
						2130772442,
						2130772443,
						2130772444,
						2130772445,
						2130772446,
						2130772447,
						2130772448,
						2130772449,
						2130772450};
				global::LorneTix.Passenger.Droid.Resource.Styleable.TextAppearance = new int[] {
						16842901,
						16842902,
						16842903,
						16842904,
						16842906,
						16842907,
						16843105,
						16843106,
						16843107,
						16843108,
						16843692,
						2130772090,
						2130772096};
				global::LorneTix.Passenger.Droid.Resource.Styleable.TextInputLayout = new int[] {
						16842906,
						16843088,
						2130772451,
						2130772452,
						2130772453,
						2130772454,
						2130772455,
						2130772456,
						2130772457,
						2130772458,
						2130772459,
						2130772460,
						2130772461,
						2130772462,
						2130772463,
						2130772464,
						2130772465,
						2130772466,
						2130772467,
						2130772468,
						2130772469,
						2130772470,
						2130772471,
						2130772472,
						2130772473,
						2130772474,
						2130772475,
						2130772476};
				global::LorneTix.Passenger.Droid.Resource.Styleable.ThemeEnforcement = new int[] {
						16842804,
						2130772477,
						2130772478};
				global::LorneTix.Passenger.Droid.Resource.Styleable.Toolbar = new int[] {
						16842927,
						16843072,
						2130772047,
						2130772050,
						2130772054,
						2130772066,
						2130772067,
						2130772068,
						2130772069,
						2130772070,
						2130772071,
						2130772073,
						2130772273,
						2130772274,
						2130772275,
						2130772276,
						2130772277,
						2130772278,
						2130772279,
						2130772280,
						2130772281,
						2130772282,
						2130772283,
						2130772284,
						2130772285,
						2130772286,
						2130772287,
						2130772288,
						2130772289};
				global::LorneTix.Passenger.Droid.Resource.Styleable.View = new int[] {
						16842752,
						16842970,
						2130772290,
						2130772291,
						2130772292};
				global::LorneTix.Passenger.Droid.Resource.Styleable.ViewBackgroundHelper = new int[] {
						16842964,
						2130772293,
						2130772294};
				global::LorneTix.Passenger.Droid.Resource.Styleable.ViewStubCompat = new int[] {
						16842960,
						16842994,
						16842995};
				global::LorneTix.Passenger.Droid.Resource.Styleable.com_facebook_like_view = new int[] {
						2130772003,
						2130772004,
						2130772005,
						2130772006,
						2130772007,
						2130772008};
				global::LorneTix.Passenger.Droid.Resource.Styleable.com_facebook_login_view = new int[] {
						2130771997,
						2130771998,
						2130771999,
						2130772000};
				global::LorneTix.Passenger.Droid.Resource.Styleable.com_facebook_profile_picture_view = new int[] {
						2130772001,
						2130772002};
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable() {
			}
		}
    }
}
#pragma warning restore 1591
