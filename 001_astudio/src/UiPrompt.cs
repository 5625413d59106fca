namespace astudio{
using static AsBase.Conv;
using static ErrMgr;
public sealed partial class UiPrompt{ // no inherit
/// <summary>
/// Accepts X only within the signed 16-bit range, -32768 to 32767, so 40000 fails.
/// </summary>
public static bool ValidInt(int X){
   return X>=-32768 && X<=32767;
   } // bool ValidInt()
public static double PromptNumber(string Msg,double min,double max){
   double nResult=min-1;
   string strInput=DlgMsg.InputBox(Msg);
   if(strInput.Length>0){
      string reason=null;
      double value=0;
      do{
         if(ToDouble(strInput,ref value,min,max,ref reason))
         {
            nResult=value;
         }else{
            MsgWarning0("Value "+reason);
            nResult=min-1;
         }
         // A failed conversion leaves nResult at min-1, below min, so only a success returns here;
         // with min 0, a failure gives -1 and the dialog opens again.
         if(nResult>=min)return nResult;
         strInput=DlgMsg.InputBox(Msg);
         }while(strInput.Length>0);
      }//if input
   return min-1;
   }// double PromptNumber
public static double ValidNumber(string Msg,double min,double max){
   string reason=null;
   double result=0;
   if(ToDouble(Msg,ref result,min,max,ref reason)){
      return result;
   }else{
      MsgWarning0("Value "+reason);
      return min-1;
   }
   } // double ValidNumber()
public static double NumberOfString(string strNumber,double min,double max,
   bool fReportErrs) {
   double result=0;
   string reason=null;
   // Unlike the three-argument overload, this one shows the warning only when fReportErrs is set.
   if(ToDouble(strNumber,ref result,min,max,ref reason)){
      return result;
   }else{  if(fReportErrs)
      MsgWarning0("Value "+reason);
      return min-1;
   }
   } // double NumberOfString()
public static double NumberOfString(string Msg,double min,double max){
   string reason=null;
   double result=0;
   if(ToDouble(Msg,ref result,min,max,ref reason)){
      return result;
   }else{
      MsgWarning0("Value "+reason);
      return min-1;
   }
   } // double NumberOfString()
   /// <summary>
   /// ASCII codes of 'F', 'A', '9' and '0'.
   /// </summary>
   public static  int ASC_F = 70;
   public static  int ASC_A = 65;
   public static  int ASC_9 = 57;
   public static  int ASC_0 = 48;
   }/* public sealed class */
} // namespace
