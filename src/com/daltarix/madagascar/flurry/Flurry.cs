/*
 * Collects gameplay and purchase figures from GlobalDataKeeper.runtime, GameController and
 * PlayerPrefs, puts them in positional string arrays and logs them as named analytics events. Each
 * private event method lists the PARAMETERS indices it reports, and Add_in_dictionary pairs those
 * names in order with the array values. Before a level, SaveHardAndSoftCurrency and
 * SaveEnergyAndAttempt store baseline currency and energy in PlayerPrefs; EventPlayedLevel
 * subtracts the current values to get what was spent, then deletes the keys. FlurryWrapper
 * forwards session start, end and events to the Android plugin, and sessions end on pause and
 * restart on resume.
 */
using Facebook.MiniJSON;
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;

namespace com.daltarix.madagascar.flurry
{
    public class FlurryHandler : Singleton<FlurryHandler>
    {

		/// <summary>
		/// Bubble count reported as Bubbles_Used in level events.
		/// </summary>
		public int bubble_used;
		/// <summary>
		/// Three fixed slots, one per boost type, filled by CheckBoostBuyOnLvlMenu.
		/// </summary>
		public string [] BuyedBoost;
		public int AvailableBubbleOnStart;
		public int NumOfBuyBubble;
		public bool IsDoubleScore;

		/// <summary>
		/// Static flags so each timer is seeded from PlayerPrefs only once per process.
		/// </summary>
		public static bool IsFirstStart = true;
		public static bool IsFirstAwake = true;

		static Dictionary<string, int> er;
	
		/// <summary>
		/// Event methods refer to these names by index, so reordering the array changes the keys of
		/// every event.
		/// </summary>
		string [] PARAMETERS = 
	{ 			"Bubbles_Used",// 0
				"Time_Spent",//1
				"Between_Lvl_Time",//2
				"Score",//3
				"Boosts",//4
				"Boosts_Wheel",//5
				"Soft_Currency",//6
				"Hard_Currency",//7
				"Energy",//8
				"Attempts",//9
				"Reference_Lvl",//10
				"Goals",//11
				"Bubbles_Left",//12
				"Level",//13
				"Pop_Bubbles_Left",//14
				"Time",//15
				"Boosts_Bought",//16
				"Screen_Reference",//17
				"Bought",//18
				"Price",//19
				"Refill",//20
				"Reference",//21
				"Currency",//22
				"Jewels_Given" //23
	};


		/// <summary>
		/// Levels that carry a goal; GetNumOfLvl returns a 1-based position in this array.
		/// </summary>
		int[] NumOfLvlForGoals =  {10, 12, 14, 16, 18, 20, 22, 24, 32, 34, 36, 38, 40, 42, 44};
        private static bool IsAttemptGoals = true;
        
		void Awake(){

			// 600000 ms is ten minutes; set before the session starts.
			FlurryWrapper.setContinueSessionMillis(600000L);
			FlurryWrapper.StartSession ();
			BuyedBoost = new string[3];

		}

		public void init(){

		}

		public void OnApplicationPause(bool IsPause){
			if (IsPause) {
				FlurryWrapper.EndSession ();
			} else {
				FlurryWrapper.StartSession ();
			}

		
		}

		// purchases


		public void BuyCurrency(string purch, int index){

			if (purch == "bananas") {

				// Subtracts the pack size from the current balance, e.g. 500 bananas with a 200
				// pack gives 300.
				int amountBananas = GlobalDataKeeper.runtime.bananas - purchasesInfo.bananasValues[index];
				// Order matches Buy_currency_b: Soft_Currency, Hard_Currency, Level, Time, Price.
				string [] param_value =  {	amountBananas.ToString(),GlobalDataKeeper.runtime.gems.ToString(), GlobalDataKeeper.runtime.levelToPlay.num.ToString(), GlobalDataKeeper.runtime.TimeSpendFirstAwakeGame.GetMinutes().ToString(),
				purchasesInfo.bananasPrices[index].ToString()};
			Singleton<FlurryHandler>.Instance.Buy_currency_b (param_value);

			// Order matches Buy_currency: Soft_Currency, Hard_Currency, Energy, Level, Time,
			// Price, Currency.
			string [] param = {	amountBananas.ToString(),GlobalDataKeeper.runtime.gems.ToString(), GlobalDataKeeper.runtime.energy.ToString(), GlobalDataKeeper.runtime.levelToPlay.num.ToString(),
					GlobalDataKeeper.runtime.TimeSpendFirstAwakeGame.GetMinutes ().ToString (),
					purchasesInfo.bananasPrices[index].ToString(),
					"Bananas"
				};
							

			Singleton<FlurryHandler>.Instance.Buy_currency (param);

		} else if (purch == "gems") {
	
			int amountGems = GlobalDataKeeper.runtime.gems - purchasesInfo.gemsValues[index];
			
			string [] param_value =  {	GlobalDataKeeper.runtime.bananas.ToString(),amountGems.ToString(), GlobalDataKeeper.runtime.levelToPlay.num.ToString(), GlobalDataKeeper.runtime.TimeSpendFirstAwakeGame.GetMinutes().ToString(),
				purchasesInfo.gemsPrices[index].ToString()};
			Singleton<FlurryHandler>.Instance.Buy_currency_j (param_value);
			
			string [] param = {	GlobalDataKeeper.runtime.bananas.ToString(),amountGems.ToString(), GlobalDataKeeper.runtime.energy.ToString(), GlobalDataKeeper.runtime.levelToPlay.num.ToString(),
				GlobalDataKeeper.runtime.TimeSpendFirstAwakeGame.GetMinutes ().ToString (),
				purchasesInfo.gemsPrices[index].ToString(),"Jewels"
			};

			
			Singleton<FlurryHandler>.Instance.Buy_currency (param);
			
		}

		}


		/// <summary>
		/// Walks PARAMETERS from index 0 and, each time the current index equals the next needed
		/// index, adds that name with the next value from param_value. The needed indices must be
		/// ascending or later ones are never matched, and param_value needs at least as many
		/// entries as are matched. Example: needed {1,12,13,14} with values [a,b,c,d] gives
		/// Time_Spent=a, Bubbles_Left=b, Level=c, Pop_Bubbles_Left=d.
		/// </summary>
		private  Dictionary< string , string > Add_in_dictionary(string [] param_value, int [] index_need_params){

			Dictionary< string , string > param_dic =  new Dictionary <string , string > ();

			for (int index_param_value = 0,index_param_dec = 0; index_param_dec < PARAMETERS.Length  &&  index_param_value < index_need_params.Length; index_param_dec++) {

				if(index_param_dec == index_need_params[index_param_value]){
					
					param_dic.Add (PARAMETERS [index_param_dec], param_value[index_param_value]);
					index_param_value++;

				}


			}

			return param_dic;
		}



		private void Replay_finish_lvl(int lvl_num, string [] param_value){
		
			int [] params_need = {0,1,2,3,6,7,8,9}; 
			FlurryWrapper.LogEventWithParametrs ("replay_finish_lvl_" + lvl_num.ToString (), Add_in_dictionary (param_value, params_need));
		
		
		}


		private void Finish_lvl(int lvl_num, string [] param_value){

			int [] params_need = {0,1,2,3,6,7,8,9}; 
			FlurryWrapper.LogEventWithParametrs ("finish_lvl_" + lvl_num.ToString (), Add_in_dictionary (param_value, params_need));


		}
		
		private void Lose_lvl(int lvl_num, string [] param_value){
			
			// One fewer index than Finish_lvl, because EventPlayedLevel drops the attempt value
			// for losses.
			int [] params_need = {0,1,2,3,6,7,8}; 
			FlurryWrapper.LogEventWithParametrs ("lose_lvl_" + lvl_num.ToString (), Add_in_dictionary (param_value, params_need));
			
			
		}


		private void Get_goal(int lvl_num, string [] param_value){
			
			int [] params_need = {1,6,7,8,9,10}; 
			FlurryWrapper.LogEventWithParametrs ("goal_completed_" + lvl_num.ToString (), Add_in_dictionary (param_value, params_need));
			
			
		}

		/// <summary>
		/// lvl_num here is the running chest count from GetChestCompleted, not a level.
		/// </summary>
		private void Chest_clamed(int lvl_num, string [] param_value){//11


			int [] params_need = {6,7,8,10,11}; 
			FlurryWrapper.LogEventWithParametrs ("chest_clamed_" + lvl_num.ToString (), Add_in_dictionary (param_value, params_need));


		}

		private void Buy_more_bbls(string [] param_value){

			int [] params_need = {1,12,13,14}; 
			FlurryWrapper.LogEventWithParametrs ("buy_more_bbls", Add_in_dictionary (param_value, params_need));

		}

		private void Action_connect_FB(string [] param_value){


			int [] params_need = {6,7,8,13,15}; 
			FlurryWrapper.LogEventWithParametrs ("action_connect_FB", Add_in_dictionary (param_value, params_need));


		}

		private void Action_back_menu(string [] param_value){

			int [] params_need = {1,3,12,13}; 
			FlurryWrapper.LogEventWithParametrs ("action_back_menu", Add_in_dictionary (param_value, params_need));

		}

		private void Chartboost_click(string [] param_value){

			int [] params_need = {13,15}; 
			FlurryWrapper.LogEventWithParametrs ("chartboost_click", Add_in_dictionary (param_value, params_need));


		}

		private void Buy_boost(string name_boost, string [] param_value){



			int [] params_need = {6,7,13,17,18}; 
			// No separator between the prefix and the boost name.
			FlurryWrapper.LogEventWithParametrs ("buy_boost" + name_boost, Add_in_dictionary (param_value, params_need));


		}

		private void Buy_currency_b(string [] param_value){
		
			int [] params_need = {6,7,13,15,19}; 
			FlurryWrapper.LogEventWithParametrs ("buy_currency_b", Add_in_dictionary (param_value, params_need));			
		
		}

		private void Buy_currency_j(string [] param_value){
			
			int [] params_need = {6,7,13,15,19}; 
			FlurryWrapper.LogEventWithParametrs ("buy_currency_j", Add_in_dictionary (param_value, params_need));			
			
		}
		
		private void Buy_energy(string [] param_value){
			
			int [] params_need = {6,7,13,15,20}; 
			FlurryWrapper.LogEventWithParametrs ("buy_energy", Add_in_dictionary (param_value, params_need));			
			
		}

		private void Jewel_buy_iffucent_funds(string [] param_value){

			int [] params_need = {6,7,13,15,21}; 
			FlurryWrapper.LogEventWithParametrs ("jewel_buy_iffucent_funds", Add_in_dictionary (param_value, params_need));			
	
		}

		public void Buy_currency(string [] param_value){ // 22
		
			int [] params_need = {6,7,8,13,15,19,22}; 
			FlurryWrapper.LogEventWithParametrs ("buy_currency", Add_in_dictionary (param_value, params_need));		
		
		
		}

		private void Tapjoy_clamed(string [] param_value){

			int [] params_need = {7,13,15,23}; 
			FlurryWrapper.LogEventWithParametrs ("tapjoy_clamed", Add_in_dictionary (param_value, params_need));	

		}

		public void RunTimerForTimeBetweenLvl(){
			if(IsFirstStart){
				// Resumes from the seconds saved under "timebetweenlvl".
				GlobalDataKeeper.runtime.TimeSpendBetweenLvl.SetTimer (0, PlayerPrefs.GetInt ("timebetweenlvl"));
				GlobalDataKeeper.runtime.TimeSpendBetweenLvl.TimerStart ();
				GlobalDataKeeper.runtime.TimeSpendBetweenLvl.SaveTimerInSecond ();
	            IsFirstStart = false;
			}
		
		
		}
	
		public void RunTimerForTimeFirstAwake(){
			
			if(IsFirstAwake){
				GlobalDataKeeper.runtime.TimeSpendFirstAwakeGame.SetTimer (0, PlayerPrefs.GetInt ("timeonfirstawake"));
			GlobalDataKeeper.runtime.TimeSpendFirstAwakeGame.TimerStart();
			GlobalDataKeeper.runtime.TimeSpendFirstAwakeGame.SaveTimerInMinutes ();
			IsFirstAwake = false;
			}
		}

		public void CheckBoostBuyOnLvlMenu(){
			
			for(int index = 0; index < 3; index++){
				
				Singleton<FlurryHandler>.Instance.BuyedBoost[index] = string.Empty;
			}
		
			foreach (BoostInfo bInfo in GlobalDataKeeper.runtime.selectedLevel.buyedBoosts) {

				if(bInfo.type.ToString() == "B_LONG_LINE"){
					Singleton<FlurryHandler>.Instance.BuyedBoost[0]	= bInfo.type.ToString();			

				}
				if(bInfo.type.ToString() == "B_DOUBLE_SCORE"){
					Singleton<FlurryHandler>.Instance.BuyedBoost[1]	= bInfo.type.ToString();			
					
				}
				if(bInfo.type.ToString() == "B_RAINBOW_BUBBLE"){
					Singleton<FlurryHandler>.Instance.BuyedBoost[2]	= bInfo.type.ToString();			
					
				}

			}
			
		}
		

		public void SetNumAttempt(){

				// Incremented per attempt; EventPlayedLevel clears it on any result except a loss.
				PlayerPrefs.SetInt ("Num_Attempt", PlayerPrefs.GetInt ("Num_Attempt") + 1);

		}
		

		public void RunTimerForTimeSpandOnLvl(){

			GlobalDataKeeper.runtime.TimeSpendOnLevel.ResetTimer ();
			GlobalDataKeeper.runtime.TimeSpendOnLevel.TimerStart();

		}


		public void EventPlayedLevel(string nameEvent, int gainedBananas){

			// Zero means the level has no goal; otherwise goalLevelNum below is the level number
			// itself.
			int goalIndex = GetNumOfLvl(GlobalDataKeeper.runtime.lastPlayedLevel.num);

			if(goalIndex != 0){

			int goalLevelNum = NumOfLvlForGoals [goalIndex - 1];



			if(IsAttemptGoals){

				if(!PlayerPrefs.HasKey("GetGoal_complete_" + goalLevelNum.ToString())){
				
				// Counts attempts on a goal level until its completion key exists.
				PlayerPrefs.SetInt("Attempt_Goal_" + goalLevelNum.ToString() , 1 + PlayerPrefs.GetInt("Attempt_Goal_" + goalLevelNum.ToString()));

				}
				
			}else{
				
				if(!PlayerPrefs.HasKey("GetGoal_complete_" + goalLevelNum.ToString())){
					
				PlayerPrefs.SetInt("GetGoal_complete_" + goalLevelNum.ToString() , 0);
					
				}
			}

			}

			IsAttemptGoals = true;


			// Spent = baseline - current + gained, e.g. 100 - 120 + 50 = 30; a negative result is
			// clamped to 0.
			int banana_get = PlayerPrefs.GetInt ("Soft_currency_on_menu") - GlobalDataKeeper.runtime.bananas + gainedBananas;

			if (banana_get < 0) {banana_get = 0;}

			// Deleted so the next level stores a fresh baseline.
			PlayerPrefs.DeleteKey ("Soft_currency_on_menu");		


			int gems_get = PlayerPrefs.GetInt ("Hard_currency_on_menu") - GlobalDataKeeper.runtime.gems;

			if (gems_get < 0) {gems_get = 0;}

			PlayerPrefs.DeleteKey ("Hard_currency_on_menu");



			int energy_get = PlayerPrefs.GetInt ("In_begin_Energy") - GlobalDataKeeper.runtime.energy;

			if (energy_get < 0) {energy_get = 0;}

			PlayerPrefs.DeleteKey ("In_begin_Energy");


			int attempt_num = PlayerPrefs.GetInt ("Num_Attempt");

			// On a loss the attempt count survives, so the next try on the same level continues
			// it.
			if(nameEvent != "lose"){

				PlayerPrefs.DeleteKey("Num_Attempt");

			}
			

			GlobalDataKeeper.runtime.TimeSpendOnLevel.TimerStop ();

			int time_spend_on_lvl = GlobalDataKeeper.runtime.TimeSpendOnLevel.GetTimeInseconds();

			int time_spend_breetwen_lvl = GlobalDataKeeper.runtime.TimeSpendBetweenLvl.GetTimeInseconds();
			// Time between levels is read and then restarted for the next gap.
			GlobalDataKeeper.runtime.TimeSpendBetweenLvl.ResetTimer();
			
			// With the double-score boost the score is halved first, e.g. 3000 becomes 1500.
			int score = IsDoubleScore ? GameController.score/2 : GameController.score;
			// Rounds to the nearest 500 with 250 rounding up: 1249 gives 1000, 1250 gives 1500.
			int rounded_score  = (score % 500) >= 250 ? score - (score % 500) + 500 : score  - (score % 500);

			List <string> param_value = new List <string> ();

			param_value.Add (Singleton<FlurryHandler>.Instance.bubble_used.ToString()); // 0
			param_value.Add (time_spend_on_lvl.ToString ()); // 1
			param_value.Add (time_spend_breetwen_lvl.ToString ()); // 2
			param_value.Add (rounded_score.ToString());// 3
			// Values are positional; the trailing numbers are PARAMETERS indices, and
			// Add_in_dictionary pairs each value with the next needed index, in order.
			param_value.Add (banana_get.ToString ()); // 6
			param_value.Add (gems_get.ToString ()); // 7
			param_value.Add (energy_get.ToString ()); // 8
			param_value.Add (attempt_num.ToString ());// 9
			
		   switch(nameEvent){
				
		     case "win":

				Singleton<FlurryHandler>.Instance.Finish_lvl(GlobalDataKeeper.runtime.lastPlayedLevel.num, param_value.ToArray());
				
				break;

		   case "lose":
				
				// Removes the attempt count, leaving seven values for Lose_lvl's seven indices.
				param_value.RemoveAt(param_value.Count - 1);

				Singleton<FlurryHandler>.Instance.Lose_lvl(GlobalDataKeeper.runtime.lastPlayedLevel.num, param_value.ToArray());

				break;

			case "replay":
				 
				Singleton<FlurryHandler>.Instance.Replay_finish_lvl(GlobalDataKeeper.runtime.lastPlayedLevel.num, param_value.ToArray());
				
				break;
				
			default:
				break;
			}



		}
		
		public void SaveHardAndSoftCurrency(){
			// Cleared before each level; BuyBoost sets it again if double score is bought.
			Singleton<FlurryHandler>.Instance.IsDoubleScore = false;
			// Switching to a different level discards the baseline; replaying the same level keeps
			// the one saved first.
			if(GlobalDataKeeper.runtime.lastPlayedLevel.num != GlobalDataKeeper.runtime.selectedLevel.num){
				PlayerPrefs.DeleteKey("Hard_currency_on_menu");
			}
			

			if (!PlayerPrefs.HasKey ("Hard_currency_on_menu")) {

				PlayerPrefs.SetInt ("Hard_currency_on_menu", GlobalDataKeeper.runtime.gems);
			

			}
			

			if(GlobalDataKeeper.runtime.lastPlayedLevel.num != GlobalDataKeeper.runtime.selectedLevel.num){
				PlayerPrefs.DeleteKey("Soft_currency_on_menu");
			}

			if (!PlayerPrefs.HasKey ("Soft_currency_on_menu")) {



				PlayerPrefs.SetInt ("Soft_currency_on_menu", GlobalDataKeeper.runtime.bananas);
			

			}



		}



		/// <summary>
		/// Energy baseline follows the same rule as the currency baselines; the attempt counter is
		/// also reset when the level changes.
		/// </summary>
		public void SaveEnergyAndAttempt(){

			if(GlobalDataKeeper.runtime.lastPlayedLevel.num != GlobalDataKeeper.runtime.selectedLevel.num){
				PlayerPrefs.DeleteKey("In_begin_Energy");
			}

			if (!PlayerPrefs.HasKey ("In_begin_Energy")) {
				
				PlayerPrefs.SetInt ("In_begin_Energy", GlobalDataKeeper.runtime.energy);		
				
				
			}

			if(GlobalDataKeeper.runtime.lastPlayedLevel.num != GlobalDataKeeper.runtime.selectedLevel.num){
				
				PlayerPrefs.DeleteKey("Num_Attempt");
			}

		}
		
		public void ResaveSoftAndHardCurrency(){

			// Overwrites the baselines with current balances and stops the level timer.
			PlayerPrefs.SetInt ("Hard_currency_on_menu", GlobalDataKeeper.runtime.gems);		
			
			PlayerPrefs.SetInt ("Soft_currency_on_menu", GlobalDataKeeper.runtime.bananas);	

			GlobalDataKeeper.runtime.TimeSpendOnLevel.TimerStop ();


		}

		public void BuyBoost(BoostInfo.Type boost, string NameOfWindow){

			if (boost == BoostInfo.Type.B_DOUBLE_SCORE) {

				Singleton<FlurryHandler>.Instance.IsDoubleScore = true;

			}

			// Per-boost counter under the key boost name + "num"; incremented, then read back for
			// reporting.
			PlayerPrefs.SetInt (boost.ToString() + "num", 1 + PlayerPrefs.GetInt (boost.ToString () + "num", 0));
			int Num_of_boost_use = PlayerPrefs.GetInt (boost.ToString () + "num", 0);


			// Order matches Buy_boost: Soft_Currency, Hard_Currency, Level, Screen_Reference,
			// Bought.
			string [] param = {	GlobalDataKeeper.runtime.bananas.ToString(),GlobalDataKeeper.runtime.gems.ToString(), GlobalDataKeeper.runtime.selectedLevel.num.ToString(),NameOfWindow,
								Num_of_boost_use.ToString()
			};

			

			Singleton<FlurryHandler>.Instance.Buy_boost(boost.ToString(), param);

		}

		public void BuyEnergy(){

			// Energy missing from 5, e.g. energy 2 gives a refill of 3.
			int refillCount = 5 - GlobalDataKeeper.runtime.energy;


			string [] param_value =  {	GlobalDataKeeper.runtime.bananas.ToString(),GlobalDataKeeper.runtime.gems.ToString(),GlobalDataKeeper.runtime.levelToPlay.num.ToString(), 
				GlobalDataKeeper.runtime.TimeSpendFirstAwakeGame.GetMinutes().ToString(),refillCount.ToString()
			};
			
			Singleton<FlurryHandler>.Instance.Buy_energy (param_value);


		}

		public void Tapjoy(int points){
			
			// Order matches Tapjoy_clamed: Hard_Currency, Level, Time, Jewels_Given.
			string [] param_value =  {	GlobalDataKeeper.runtime.gems.ToString(),GlobalDataKeeper.runtime.levelToPlay.num.ToString(),GlobalDataKeeper.runtime.TimeSpendFirstAwakeGame.GetMinutes().ToString(),
				points.ToString()
			};

			Singleton<FlurryHandler>.Instance.Tapjoy_clamed (param_value);

		}

		public void SetHcScEnergyWhenRestart(){

			PlayerPrefs.SetInt ("In_begin_Energy", GlobalDataKeeper.runtime.energy);

			PlayerPrefs.SetInt ("Soft_currency_on_menu" , GlobalDataKeeper.runtime.bananas);

			PlayerPrefs.SetInt ("Hard_currency_on_menu", GlobalDataKeeper.runtime.gems);

		}

		public void InitForBuyMoreBubble(string str){

			Singleton<FlurryHandler>.Instance.ConvertStringToInt(str);
			// Restarts the count of bubble packs bought in this level, which the bubble-usage
			// formula multiplies by 8.
			Singleton<FlurryHandler>.Instance.NumOfBuyBubble = 0;

		}
		
		public void BuyMoreBubble(){

			// Used = start - (available - 8) + 8 * packs bought, e.g. 30 - (10 - 8) + 0 = 28; the
			// pack count is then incremented.
			int used = Singleton<FlurryHandler>.Instance.AvailableBubbleOnStart - (GameController.runtime.availableBubbles - 8) + 8*Singleton<FlurryHandler>.Instance.NumOfBuyBubble ;
			Singleton<FlurryHandler>.Instance.NumOfBuyBubble++;

			// The level is reported as levelToPlay.num - 1.
			string [] param = {GlobalDataKeeper.runtime.TimeSpendOnLevel.GetTimeInseconds().ToString(),used.ToString(), (GlobalDataKeeper.runtime.levelToPlay.num - 1).ToString(), GameController.runtime.bubbleCountBeforeLaunch.ToString()
			};

		    Singleton<FlurryHandler>.Instance.Buy_more_bbls (param);

		}

		public void ConvertStringToInt(string str){
		
			// Only strings shorter than 9 characters are parsed, so up to 8 digits fit in an int;
			// otherwise the old value stays.
			if (str.Length < 9) {

				int res = 0;

				for (int i = str.Length - 1; i >= 0; i--) {
				
					// Each character's offset from '0' is scaled by its place value, e.g. "42"
					// gives 4*10 + 2*1 = 42.
					res += (str [i] - '0') * Pow (10, str.Length - 1 - i);
				
				}

				AvailableBubbleOnStart = res;
			}
		}

		/// <summary>
		/// Repeated multiplication; power 0 gives 1 and Pow(10, 3) gives 1000.
		/// </summary>
		private int Pow(int num, int powNum){

			if (powNum == 0) return 1;

			int res = num;

			for (int i = 0; i < powNum - 1; i++) {
			
				res *= num;
			}


			return res;
		}


		public void ConnectFB(){

			// Reads saved values with defaults 0 bananas, 0 gems, 5 energy and level 1.
			string [] param = {	PlayerPrefs.GetInt("bananas", 0).ToString(),PlayerPrefs.GetInt("gems", 0).ToString(), PlayerPrefs.GetInt("energy", 5).ToString(), PlayerPrefs.GetInt("levelToPlay", 1).ToString(),
				GlobalDataKeeper.runtime.TimeSpendFirstAwakeGame.GetMinutes().ToString()
			};

			Singleton<FlurryHandler>.Instance.Action_connect_FB (param);


		}
		
		public void ActionBackLvlMenu(){

			// Same bubble-usage formula as BuyMoreBubble, and it also increments the pack count.
			int used = Singleton<FlurryHandler>.Instance.AvailableBubbleOnStart - (GameController.runtime.availableBubbles - 8) + 8*Singleton<FlurryHandler>.Instance.NumOfBuyBubble ;
			Singleton<FlurryHandler>.Instance.NumOfBuyBubble++;

			string [] param = {	GlobalDataKeeper.runtime.TimeSpendOnLevel.GetTimeInseconds().ToString(), GameController.score.ToString(), used.ToString(), GlobalDataKeeper.runtime.levelToPlay.num.ToString()
			};
			
			Singleton<FlurryHandler>.Instance.Action_back_menu (param);



		}

		/// <summary>
		/// Returns the 1-based position of the level in NumOfLvlForGoals, or 0 if absent; 14 gives
		/// 3, 15 gives 0.
		/// </summary>
		private int GetNumOfLvl(int NumOfLvl){
			
			int index = 0;
			int result = 0;

			while (index < NumOfLvlForGoals.Length && NumOfLvlForGoals [index] != NumOfLvl) {
			

				index++;
			}
			// After a miss index equals Length, so the increment makes it Length + 1 and the
			// result stays 0.
			index++;
			if(index != NumOfLvlForGoals.Length + 1){
				
				result = index;
				
			}

			return result;
			
		}

		public void GetGoalCompleted(int NumOfLvl){

		
		}

		public void GetChestCompleted(){
		
			// The running chest count becomes the suffix of the event name.
			PlayerPrefs.SetInt ("Num_of_chest", 1 + PlayerPrefs.GetInt ("Num_of_chest"));
			string goalSequence = PlayerPrefs.GetString ("SequenceOfGoal");

			string [] param = {GlobalDataKeeper.runtime.bananas.ToString(), GlobalDataKeeper.runtime.gems.ToString(),GlobalDataKeeper.runtime.energy.ToString(), GlobalDataKeeper.runtime.levelToPlay.num.ToString(),
				goalSequence}; 

			Singleton<FlurryHandler>.Instance.Chest_clamed (PlayerPrefs.GetInt ("Num_of_chest"), param);


			// The goal sequence is cleared after logging so the next chest starts a new one.
			PlayerPrefs.DeleteKey ("SequenceOfGoal");
		
		
		}
		private void BuyAllCurrency(){


		}

	}
}//namspace


	/////////////////////////////////////////////////////
	//
	//				wrapper
	//
	////////////////////////////////////////////////////

	public class FlurryWrapper
	{
		protected static string m_flurryKey; 
		public FlurryWrapper(){

		}
		public static void StartSession(){

			// Chooses the session key depending on whether AmazonChecker reports an Amazon device.
			AmazonChecker amazonChecker=AmazonChecker.getInstance();

			if (!amazonChecker.isAmazon())
			{
				m_flurryKey="FLURRY_API_KEY";
			} 
			else
			{
				m_flurryKey = "FLURRY_AMAZON_API_KEY";
			}

			FlurryAndroid.onStartSession(m_flurryKey,false,false);
		}

		public static void EndSession(){
			//----Stop the session

			FlurryAndroid.onEndSession();
		}

		public static void setContinueSessionMillis(long milliseconds){
			FlurryAndroid.setContinueSessionMillis(milliseconds);
		}


	public static void LogEventWithParametrs(string eventName , Dictionary< string, string > parameters){

		FlurryAndroid.logEvent(eventName, parameters);
	}

}///////////////
