/*
 * Stand-in for the TEF vendor's client library CliSiTef32I, which talks to the payment server
 * and the PIN pad and cannot be had here. It plays, from the values it is given, the dialogue
 * that GestorTEF drives, so that the program runs here; on Windows the real DLL is used.
 * Built by src/ValnoNex.csproj into libCliSiTef32I.so beside ValnoNex.exe.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define CONTINUA 10000
#define CANCELADA_OPERADOR -2
#define RECUSADA 1
#define MAX_VENDAS 1000

enum { PENDENTE, CONFIRMADA, DESFEITA, CANCELADA };

/*
 * Steps in dialogue order; each applies or not to the dialogue under way. DADOS_COLETADOS
 * (comando 0, tipoCampo 0) says that the data is collected and the server is about to be asked.
 */
enum Passo {
    VALOR, MENU_PAGAMENTO, PARCELAS, TIPO_PESSOA, DOCUMENTO, DADOS_CHEQUE, MENU_ADM,
    CANCELAMENTO, DOC_CANCELADO, DATA_CANCELADA, REIMPRESSAO, DADOS_COLETADOS, NAO_ENCONTRADA,
    INSIRA_CARTAO, CONFIRMA_CANCELAMENTO, PENDENTES, TIPO_CARTAO, ADMINISTRADORA, BANDEIRA,
    NSU, AUTORIZACAO, VIA_CLIENTE, VIA_LOJA, FIM
};

typedef struct {
    char cupom[32], data[9], hora[7];
    long centavos;
    int funcao, parcelas, nsu, estado;
} Venda;

static char loja[16], terminal[16];
static int configurada;
static Venda vendas[MAX_VENDAS];
static int totalVendas, ultimoNsu;

/* The dialogue under way. */
static int ativo, passo, historico[FIM + 1], emHistorico;
static Venda atual;
static int opcaoAdm;
static char documentoCancelado[32], dataCancelada[16];
static Venda *alvo;

/* Sales kept: the newest MAX_VENDAS. */
static int vendasGuardadas(void)
{
    return totalVendas < MAX_VENDAS ? totalVendas : MAX_VENDAS;
}

static void copiar(char *destino, size_t tamanho, const char *origem)
{
    snprintf(destino, tamanho, "%s", origem ? origem : "");
}

static int ehIpv4(const char *ip)
{
    int partes = 0;
    while (ip && *ip) {
        int digitos = 0, valor = 0;
        while (isdigit((unsigned char)*ip) && digitos < 4)
            valor = valor * 10 + (*ip++ - '0'), digitos++;
        if (digitos == 0 || digitos > 3 || valor > 255)
            return 0;
        partes++;
        if (*ip == '.' && partes < 4)
            ip++;
        else
            break;
    }
    return partes == 4 && ip && *ip == '\0';
}

/* Amounts arrive formatted with two decimals ("1,500.75" or "1.500,75"): the digits are cents. */
static long centavosDe(const char *texto)
{
    long centavos = 0;
    for (; texto && *texto; texto++)
        if (isdigit((unsigned char)*texto))
            centavos = centavos * 10 + (*texto - '0');
    return centavos;
}

static int ehCartao(int funcao) { return funcao == 0 || funcao == 2 || funcao == 3; }

static int seAplica(int p)
{
    int venda = ehCartao(atual.funcao), cheque = atual.funcao == 1, adm = atual.funcao == 110;
    switch (p) {
    case DADOS_COLETADOS: case FIM: return 1;
    case VALOR: return venda && atual.centavos == 0;
    case MENU_PAGAMENTO: return atual.funcao == 0;
    case PARCELAS: return atual.funcao == 3;
    case TIPO_PESSOA: case DOCUMENTO: case DADOS_CHEQUE: return cheque;
    case MENU_ADM: return adm;
    case CANCELAMENTO: case DOC_CANCELADO: case DATA_CANCELADA: return adm && opcaoAdm == 1;
    case REIMPRESSAO: return adm && opcaoAdm != 1;
    case NAO_ENCONTRADA: return adm && alvo == NULL;
    case INSIRA_CARTAO: case CONFIRMA_CANCELAMENTO: case TIPO_CARTAO: return venda;
    case PENDENTES: return atual.funcao == 130;
    case ADMINISTRADORA: case BANDEIRA: case NSU: case AUTORIZACAO: return venda || cheque;
    case VIA_CLIENTE: case VIA_LOJA: return venda || cheque || (adm && alvo != NULL);
    }
    return 0;
}

static int ehPergunta(int p)
{
    return p == VALOR || p == MENU_PAGAMENTO || p == PARCELAS || p == TIPO_PESSOA || p == DOCUMENTO
        || p == DADOS_CHEQUE || p == MENU_ADM || p == DOC_CANCELADO || p == DATA_CANCELADA
        || p == CONFIRMA_CANCELAMENTO;
}

static const char *nomeCartao(const Venda *v)
{
    return v->funcao == 1 ? "CHEQUE" : v->funcao == 3 ? "CREDITO" : "DEBITO";
}

static void comprovante(char *buffer, int tamanho, const Venda *v, const char *via, int cancelamento)
{
    snprintf(buffer, (size_t)tamanho,
             "%s - VIA %s@LOJA %s TERMINAL %s@DATA %.2s/%.2s/%.4s HORA %.2s:%.2s:%.2s@CUPOM %s@"
             "%s %d PARCELA(S)@VALOR R$ %ld,%02ld@NSU %06d@",
             cancelamento ? "CANCELAMENTO" : "COMPROVANTE", via, loja, terminal,
             v->data + 6, v->data + 4, v->data, v->hora, v->hora + 2, v->hora + 4, v->cupom,
             nomeCartao(v), v->parcelas, v->centavos / 100, v->centavos % 100, v->nsu);
}

static Venda *procurarParaCancelar(void)
{
    int nsu = atoi(documentoCancelado), i;
    char data[9];
    /* The date is typed as DDMMAAAA and kept as AAAAMMDD. */
    snprintf(data, sizeof data, "%.4s%.2s%.2s", dataCancelada + 4, dataCancelada + 2, dataCancelada);
    for (i = vendasGuardadas() - 1; i >= 0; i--) {
        Venda *v = &vendas[i];
        if (v->nsu == nsu && strcmp(v->data, data) == 0 && v->estado != DESFEITA && v->estado != CANCELADA)
            return v;
    }
    return NULL;
}

static Venda *ultimaVenda(void)
{
    return totalVendas ? &vendas[(totalVendas - 1) % MAX_VENDAS] : NULL;
}

static void receberResposta(int p, const char *resposta)
{
    switch (p) {
    case VALOR: atual.centavos = centavosDe(resposta); break;
    case MENU_PAGAMENTO: atual.funcao = atoi(resposta) == 2 ? 3 : 2; break;
    case PARCELAS: atual.parcelas = atoi(resposta) > 0 ? atoi(resposta) : 1; break;
    case MENU_ADM:
        opcaoAdm = atoi(resposta);
        alvo = opcaoAdm == 1 ? NULL : ultimaVenda();
        break;
    case DOC_CANCELADO: copiar(documentoCancelado, sizeof documentoCancelado, resposta); break;
    case DATA_CANCELADA:
        copiar(dataCancelada, sizeof dataCancelada, resposta);
        alvo = procurarParaCancelar();
        break;
    }
}

static void emitir(int p, int *comando, int *tipoCampo, int *tamMin, int *tamMax, char *buffer, int tamanho)
{
    static const int campos[FIM + 1][4] = {
        /* comando, tipoCampo, tamMin, tamMax */
        [VALOR] = {34, 0, 1, 12}, [MENU_PAGAMENTO] = {21, 0, 1, 1},
        [PARCELAS] = {30, 505, 1, 2}, [TIPO_PESSOA] = {30, 501, 1, 1}, [DOCUMENTO] = {30, 502, 11, 14},
        [DADOS_CHEQUE] = {31, 0, 1, 64}, [MENU_ADM] = {21, 0, 1, 1}, [CANCELAMENTO] = {0, 40},
        [DOC_CANCELADO] = {30, 516, 1, 12}, [DATA_CANCELADA] = {30, 515, 8, 8}, [REIMPRESSAO] = {0, 57},
        [DADOS_COLETADOS] = {0, 0}, [NAO_ENCONTRADA] = {1, 0}, [INSIRA_CARTAO] = {3, 0},
        [CONFIRMA_CANCELAMENTO] = {23, 0},
        [PENDENTES] = {0, 614}, [TIPO_CARTAO] = {0, 100}, [ADMINISTRADORA] = {0, 131},
        [BANDEIRA] = {0, 132}, [NSU] = {0, 134}, [AUTORIZACAO] = {0, 135}, [VIA_CLIENTE] = {0, 121},
        [VIA_LOJA] = {0, 122},
    };
    const Venda *v = atual.funcao == 110 ? alvo : &atual;
    int i;

    *comando = campos[p][0];
    *tipoCampo = campos[p][1];
    *tamMin = campos[p][2];
    *tamMax = campos[p][3];
    memset(buffer, 0, (size_t)tamanho);
    switch (p) {
    case MENU_PAGAMENTO: copiar(buffer, (size_t)tamanho, "1:Debito;2:Credito;"); break;
    case PARCELAS: copiar(buffer, (size_t)tamanho, "Numero de parcelas"); break;
    case DOCUMENTO: copiar(buffer, (size_t)tamanho, "CPF/CNPJ"); break;
    case MENU_ADM: copiar(buffer, (size_t)tamanho, "1:Cancelamento;2:Reimpressao;"); break;
    case CANCELAMENTO: copiar(buffer, (size_t)tamanho, "Cancelamento"); break;
    case DOC_CANCELADO: copiar(buffer, (size_t)tamanho, "NSU da transacao"); break;
    case DATA_CANCELADA: copiar(buffer, (size_t)tamanho, "Data da transacao (DDMMAAAA)"); break;
    case REIMPRESSAO: copiar(buffer, (size_t)tamanho, "Reimpressao"); break;
    case NAO_ENCONTRADA: copiar(buffer, (size_t)tamanho, "Transacao nao encontrada"); break;
    case INSIRA_CARTAO: copiar(buffer, (size_t)tamanho, "Insira ou passe o cartao"); break;
    case PENDENTES:
        for (i = 0; i < vendasGuardadas(); i++)
            if (vendas[i].estado == PENDENTE)
                snprintf(buffer + strlen(buffer), (size_t)tamanho - strlen(buffer), "%s%06d",
                         buffer[0] ? ";" : "", vendas[i].nsu);
        break;
    case TIPO_CARTAO: copiar(buffer, (size_t)tamanho, atual.funcao == 3 ? "02" : "00"); break;
    case ADMINISTRADORA: case BANDEIRA: snprintf(buffer, (size_t)tamanho, "%05d", atual.funcao); break;
    case NSU: snprintf(buffer, (size_t)tamanho, "%06d", atual.nsu = ++ultimoNsu); break;
    case AUTORIZACAO: snprintf(buffer, (size_t)tamanho, "A%05d", atual.nsu % 100000); break;
    case VIA_CLIENTE: comprovante(buffer, tamanho, v, "CLIENTE", atual.funcao == 110 && opcaoAdm == 1); break;
    case VIA_LOJA: comprovante(buffer, tamanho, v, "ESTABELECIMENTO", atual.funcao == 110 && opcaoAdm == 1); break;
    }
}

int ConfiguraIntSiTefInterativoEx(const char *ip, const char *idLoja, const char *idTerminal,
                                  short reservado, const char *parametros)
{
    configurada = 0;
    if (!ehIpv4(ip))
        return 1;
    if (!idLoja || !*idLoja)
        return 2;
    if (!idTerminal || !*idTerminal)
        return 3;
    copiar(loja, sizeof loja, idLoja);
    copiar(terminal, sizeof terminal, idTerminal);
    configurada = 1;
    return 0;
}

int IniciaFuncaoSiTefInterativo(int funcao, const char *valor, const char *cupom, const char *data,
                                const char *hora, const char *operador, const char *parametros)
{
    if (!configurada)
        return -1;
    if (!ehCartao(funcao) && funcao != 1 && funcao != 110 && funcao != 130)
        return -3;

    memset(&atual, 0, sizeof atual);
    atual.funcao = funcao;
    atual.centavos = centavosDe(valor);
    atual.parcelas = 1;
    copiar(atual.cupom, sizeof atual.cupom, cupom);
    copiar(atual.data, sizeof atual.data, data);
    copiar(atual.hora, sizeof atual.hora, hora);
    opcaoAdm = 0;
    alvo = NULL;
    passo = -1;
    emHistorico = 0;
    ativo = 1;
    return CONTINUA;
}

/*
 * Reads the answer to the step just shown, then shows the next step that applies. continua 1
 * goes back to the prompt before; -1, or going back from the first prompt, cancels.
 */
int ContinuaFuncaoSiTefInterativo(int *comando, int *tipoCampo, int *tamMin, int *tamMax,
                                  char *buffer, int tamBuffer, int continua)
{
    if (!ativo)
        return -1;

    if (continua == -1 || (continua == 1 && emHistorico < 2)) {
        ativo = 0;
        return CANCELADA_OPERADOR;
    }

    if (continua == 1) {
        passo = historico[--emHistorico - 1];
    } else {
        if (passo >= 0 && ehPergunta(passo))
            receberResposta(passo, buffer);
        if (passo == NAO_ENCONTRADA) {
            ativo = 0;
            return RECUSADA;
        }
        do
            passo++;
        while (!seAplica(passo));

        if (passo == FIM) {
            ativo = 0;
            if (ehCartao(atual.funcao) || atual.funcao == 1)
                vendas[totalVendas++ % MAX_VENDAS] = atual;
            else if (atual.funcao == 110 && opcaoAdm == 1)
                alvo->estado = CANCELADA;
            return 0;
        }
        if (ehPergunta(passo))
            historico[emHistorico++] = passo;
    }

    emitir(passo, comando, tipoCampo, tamMin, tamMax, buffer, tamBuffer);
    return CONTINUA;
}

int FinalizaFuncaoSiTefInterativo(short confirma, const char *cupom, const char *data,
                                  const char *hora, const char *parametros)
{
    int i;
    for (i = vendasGuardadas() - 1; i >= 0; i--) {
        Venda *v = &vendas[i];
        if (v->estado == PENDENTE && strcmp(v->cupom, cupom) == 0 && strcmp(v->data, data) == 0) {
            v->estado = confirma == 1 ? CONFIRMADA : DESFEITA;
            return 0;
        }
    }
    return RECUSADA;
}
